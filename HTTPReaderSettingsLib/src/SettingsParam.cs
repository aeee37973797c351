/*
 * Supplies a fixed, ordered list of fourteen settings parameter names through a static property.
 */
using System.Collections;
namespace HTTPReaderSettingsLib
{
	public class SettingsParam
	{
		private static ArrayList ParamList;
		public SettingsParam()
		{
			
		}
		public static ArrayList ParList
		{
			get
			{
				// Each read builds a new list and overwrites the static field, so edits to a
				// returned list never reach later callers.
				ParamList=new ArrayList();
				ParamList.Add("ftpIP");
				ParamList.Add("ftpUser");
				ParamList.Add("ftpPass");
				ParamList.Add("ftpPort");
				ParamList.Add("ftpFile");
				ParamList.Add("ftpDir");
				ParamList.Add("RouterIP");	
				ParamList.Add("RouterUser");	
				ParamList.Add("RouterPass");
				ParamList.Add("RouterPort");			
				ParamList.Add("RouterMark");
				ParamList.Add("ModemIPIndex");
				ParamList.Add("UsingRouter");
				ParamList.Add("AutoStart");	
				return ParamList;
			}
		}
	}
}
