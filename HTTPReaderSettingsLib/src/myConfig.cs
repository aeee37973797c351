using System;
using System.Collections;
using System.IO;

namespace ConfigLib.Config
{
	/// <summary>
	/// The settings file settings.cfg in a folder, one "key=value" line a setting.
	/// </summary>
	public class myConfig
	{
		private string FileName;
		private ArrayList Keys;
		private Hashtable Values;

		/// <summary>
		/// Reads the values stored under the given keys; lines with other keys are passed over.
		/// </summary>
		public myConfig(string folder, ArrayList keys)
		{
			FileName=Path.Combine(folder,"settings.cfg");
			Keys=new ArrayList(keys);
			Values=new Hashtable();
			if (!File.Exists(FileName))
				return;
			StreamReader reader=new StreamReader(FileName);
			string line;
			while ((line=reader.ReadLine())!=null)
			{
				int index=line.IndexOf("=");
				if (index>0 && Keys.Contains(line.Substring(0,index)))
					Values[line.Substring(0,index)]=line.Substring(index+1);
			}
			reader.Close();
		}

		/// <summary>
		/// The value stored under key, or null when the file holds none.
		/// </summary>
		public string GetEl(string key)
		{
			return (string)Values[key];
		}

		/// <summary>
		/// Stores values[i] under keys[i] and writes every value back to the file.
		/// </summary>
		public void SetEl(ArrayList keys, string[] values)
		{
			for (int i=0;i<keys.Count;i++)
			{
				if (!Keys.Contains(keys[i]))
					Keys.Add(keys[i]);
				Values[keys[i]]=values[i];
			}
			StreamWriter writer=new StreamWriter(FileName);
			foreach (string key in Keys)
				if (Values.ContainsKey(key))
					writer.WriteLine(key+"="+Values[key]);
			writer.Close();
		}
	}
}
