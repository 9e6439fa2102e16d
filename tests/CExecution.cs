using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace WL.Tests
{
	/// <summary>
	/// Starts the built program, as its user does, on a script for the stand-in machine, and gives
	/// back the lines that it printed.
	/// </summary>
	static class CExecution
	{
		/// <summary>
		/// The test assembly, as the machine names an assembly file.
		/// </summary>
		public static readonly string	sASSEMBLAGE	= Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WL.Tests.dll");

		public static string[] tabExecute(params string[] tabLignes)
		{
			ProcessStartInfo	clInfo	= new ProcessStartInfo("mono", "WL.exe");

			clInfo.WorkingDirectory			= AppDomain.CurrentDomain.BaseDirectory;
			clInfo.UseShellExecute			= false;
			clInfo.RedirectStandardInput	= true;
			clInfo.RedirectStandardOutput	= true;
			clInfo.StandardOutputEncoding	= Encoding.UTF8;
			using (Process clProcessus = Process.Start(clInfo))
			{
				byte[]	tabScript	= new UTF8Encoding(false).GetBytes(string.Join("\n", tabLignes) + "\n");

				clProcessus.StandardInput.BaseStream.Write(tabScript, 0, tabScript.Length);
				clProcessus.StandardInput.Close();
				string	sSortie	= clProcessus.StandardOutput.ReadToEnd();
				clProcessus.WaitForExit();
				return sSortie.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
			}
		}
	}
}
