/*
 * Runs a builder executable from a folder reported by a local named-pipe service. Main asks the
 * service for that folder, then stops with a warning if the builder is missing or its file version
 * is 1.0.0.0. Unless a version switch was given, it copies an embedded zip resource into a
 * DeployTemp subfolder and passes the builder this program's encoded location. It then waits for
 * the builder to exit.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;

public class CheckMATE_Execute {

	static Form p_frmPassInput;
	
	static void  btnOk_Click(System.Object sender, System.EventArgs e) {
		p_frmPassInput.DialogResult = System.Windows.Forms.DialogResult.OK;
		p_frmPassInput.Close();
	}
	
	static void  btnCancel_Click(System.Object sender, System.EventArgs e) {
		p_frmPassInput.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		p_frmPassInput.Close();
	}
	
	/// <summary>
	/// Pressing Enter in the input box acts like OK, calling that handler with a null sender and
	/// null arguments.
	/// </summary>
	static void  txtInput_Enter(System.Object sender, System.Windows.Forms.KeyPressEventArgs e) {
		//For Enter Key
		if (e.KeyChar == (char) (System.Windows.Forms.Keys.Enter)) {
			btnOk_Click(null, null);
		}
	}
	
	public static void  Main(string[] args) {
		string TempPath = "";
		// Any pipe failure, such as no server answering within the 1000 ms connect timeout, is
		// swallowed. TempPath then stays empty and the check below reports the file as not found.
		try {
			using (var pipe = new NamedPipeClientStream("CheckMATEService"))
			using (var reader = new StreamReader(pipe))
			using (var writer = new StreamWriter(pipe)) {
		
				pipe.Connect(1000);
		
				writer.WriteLine("TU9ERT1SMFZVVUVGVVNBPT0=");
				writer.Flush();
				// Only one reply line is read. ReadLine returns null at end of stream, which
				// IsNullOrEmpty also catches.
				TempPath = reader.ReadLine();
			}
		}
		catch (Exception) {
		}

		string VersionFilePath = TempPath + "\\CheckMATE_Builder.exe";
		if (String.IsNullOrEmpty(TempPath) || System.IO.File.Exists(VersionFilePath) == false) {
			System.Windows.Forms.MessageBox.Show("CheckMATE File Not Found", "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
			return ;
		}
		
		
		FileVersionInfo VersionFile =  System.Diagnostics.FileVersionInfo.GetVersionInfo(VersionFilePath);
		if (VersionFile.FileVersion == "1.0.0.0"){
			System.Windows.Forms.MessageBox.Show("CheckMATE Old version. Failed to run.", "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
			return ;
		}
		
		String sID = "5e125ab16f378b287877b2475b7206db";

		bool commandVersion = false;
		if (args != null) {
		    foreach (string Arg in args) {
				// IndexOf returning 0 means the argument starts with the switch, so "-verbose" or
				// "/Vx" also count.
				if (Arg.IndexOf("-v") == 0) {
					commandVersion = true;
				}
				else if (Arg.IndexOf("-V") == 0) {
					commandVersion = true;
				}

				if (Arg.IndexOf("/v") == 0) {
					commandVersion = true;
				}
				else if (Arg.IndexOf("/V") == 0) {
					commandVersion = true;
				}
		    }
		}

        if (commandVersion == false) {
			string sPath = TempPath + "\\DeployTemp";
			if(Directory.Exists(sPath) == false){
				Directory.CreateDirectory(sPath);
			}
			// The zip is written with the ID alone as its file name, with no extension.
			sPath = sPath + "\\" + sID; 

			//Read Zip
			System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
			using (Stream sInput = assembly.GetManifestResourceStream(sID + ".zip")) {
				using (FileStream output = new FileStream(sPath, System.IO.FileMode.Create)) {
					byte[] buffer = new byte[1024];
					// Copies in 1024-byte chunks until Read returns 0. FileMode.Create overwrites
					// any earlier copy.
					while (true) {
						int rByte = sInput.Read(buffer, 0, buffer.Length);
						if (rByte <= 0) {
							break;
						}
						output.Write(buffer, 0, rByte);
					}
					output.Flush();
					output.Close();
					sInput.Close();
				}
			}
		}

		ProcessStartInfo psInfo = new System.Diagnostics.ProcessStartInfo();
		psInfo.FileName = VersionFilePath;
		if (commandVersion == false) {
			// Base64 of the UTF-8 path with '+', '/' and '=' swapped, so "a+b/c=" becomes
			// "a_b!c@".
			string b64CurPath = Convert.ToBase64String(Encoding.UTF8.GetBytes(System.Reflection.Assembly.GetExecutingAssembly().Location));
			b64CurPath = b64CurPath.Replace("+", "_");
			b64CurPath = b64CurPath.Replace("/", "!");
			b64CurPath = b64CurPath.Replace("=", "@");
	
			psInfo.Arguments = "/DEPLOYEXE=" + b64CurPath + " /DEPLOY=" + sID;
		}
		else {
			// In version mode nothing is extracted and no path is sent.
			psInfo.Arguments = "/DEPLOY=" + sID + " /v";
		}
		
		Process.Start(psInfo).WaitForExit();
	}
}
