using System;
using System.IO;
using System.Net;

namespace FTPService
{
	/// <summary>
	/// FTP client over System.Net.FtpWebRequest: every call is one request, which logs in with
	/// the stored credentials and works in the remote folder that its address names.
	/// </summary>
	public class FtpClient
	{
		private string Server;
		private NetworkCredential Credentials;
		private string CurrentDir="/";

		/// <summary>
		/// server is the host name or address, optionally followed by ":port".
		/// </summary>
		public FtpClient(string server, string user, string password)
		{
			Server=server;
			Credentials=new NetworkCredential(user,password);
		}

		private FtpWebRequest Request(string path, string method)
		{
			FtpWebRequest request=(FtpWebRequest)WebRequest.Create("ftp://" + Server + path);
			request.Method=method;
			request.Credentials=Credentials;
			return request;
		}

		/// <summary>
		/// Logs in at the root folder; a refused login throws with the server's answer.
		/// </summary>
		public void Login()
		{
			CurrentDir="/";
			Request(CurrentDir,WebRequestMethods.Ftp.PrintWorkingDirectory).GetResponse().Close();
		}

		public bool ExistDir(string dir)
		{
			try
			{
				Request(dir,WebRequestMethods.Ftp.ListDirectory).GetResponse().Close();
				return true;
			}
			catch (WebException)
			{
				return false;
			}
		}

		public void MakeDir(string dir)
		{
			Request(dir,WebRequestMethods.Ftp.MakeDirectory).GetResponse().Close();
		}

		/// <summary>
		/// dir ends with '/', as the settings require.
		/// </summary>
		public void ChangeDir(string dir)
		{
			Request(dir,WebRequestMethods.Ftp.PrintWorkingDirectory).GetResponse().Close();
			CurrentDir=dir;
		}

		/// <summary>
		/// Stores the local file under its own name in the current remote folder.
		/// </summary>
		public void Upload(string localFile)
		{
			FtpWebRequest request=Request(CurrentDir + Path.GetFileName(localFile),WebRequestMethods.Ftp.UploadFile);
			byte[] data=File.ReadAllBytes(localFile);
			Stream stream=request.GetRequestStream();
			stream.Write(data,0,data.Length);
			stream.Close();
			request.GetResponse().Close();
		}

		/// <summary>
		/// Each request has already ended its own connection; only the folder is forgotten.
		/// </summary>
		public void Close()
		{
			CurrentDir="/";
		}
	}
}
