/*
 * Checks that a folder can be used. One routine creates the folder if needed, writes a uniquely
 * named temporary file, reads it back, compares the text and deletes the file. The other opens
 * each existing file with the given access, turning any permission failure into a descriptive
 * exception.
 */
using System;
using System.IO;

namespace ElvaRia.Desktop.Controllers
{
	static class IoUtil
	{
		public static void TestIoInFolder(string dirPath)
		{
			if (!Directory.Exists(dirPath))
			{
				Directory.CreateDirectory(dirPath);
			}

			var testFileName = Guid.NewGuid().ToString() + ".tmp";
			var testFilePath = Path.Combine(dirPath, testFileName);

			try
			{
				var testContent = string.Format("ElvaRia Online IO test at {0} ({1})",
					DateTime.UtcNow.ToString(), Guid.NewGuid().ToString()
				);

				// The text is flushed when the writer is disposed, before the read-back below
				// opens the file.
				using (var fs = new FileStream(testFilePath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
				using (var sw = new StreamWriter(fs))
				{
					sw.Write(testContent);
				}

				using (var fs = new FileStream(testFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				using (var sr = new StreamReader(fs))
				{
					var readByTestContent = sr.ReadToEnd();
					// An empty read means nothing reached the disk; different text means the
					// content was changed.
					if (string.IsNullOrEmpty(readByTestContent))
					{
						throw new IOException(string.Format("cannot write content to folder {0}", dirPath));
					}
					else if (readByTestContent != testContent)
					{
						throw new IOException(string.Format("test write content is not consistent. {0}", dirPath));
					}
				}
			}
			finally
			{
				// Cleanup runs even when a check throws, and its own errors are swallowed so they
				// don't hide the original exception.
				DeleteFileIfExists(testFilePath);
			}
		}

		public static void ValidateFilePermissionInFolder(string dirPath, FileAccess fileAccess)
		{
			var di = new DirectoryInfo(dirPath);
			// Only files directly in the folder are checked, not subfolders, and the first failure
			// stops the loop.
			var fis = di.GetFiles();
			foreach (var fi in fis)
			{
				try
				{
					ValidateFilePermission(fi.FullName, fileAccess);
				}
				catch (Exception e)
				{
					var msg = string.Format("ElvaRia didn't have sufficient permission to {0} the file ({1}). Please either login the service using a user with higher privilege, or add the service's login user to the security tab of the file or file's parent folder.", fileAccess.ToString(), fi.FullName);
					throw new Exception(msg, e);
				}
			}
		}

		static void DeleteFileIfExists(string filePath)
		{
			try
			{
				if (File.Exists(filePath))
				{
					File.Delete(filePath);
				}
			}
			catch { }
		}

		static void ValidateFilePermission(string filePath, FileAccess fileAccess)
		{
			using (var fs = new FileStream(filePath, FileMode.Open, fileAccess, FileShare.ReadWrite))
			{ }
		}
	}
}
