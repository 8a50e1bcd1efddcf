/*
 * Reads and writes whole files as byte arrays. Names are resolved under a root directory that each
 * subclass supplies through GetRootPath.
 */
using System.IO;

namespace MivaDex.VelvoRia.Internal.Util
{
	internal abstract class FileStoreBase
	{
		#region Public methods

		public void SaveFile(byte[] data, string filename, FileMode fileMode)
		{
			var filePath = Path.Combine(GetRootPath(), filename);

			// fileMode decides what happens to an existing file: FileMode.Create replaces it,
			// FileMode.Append adds to its end, and FileMode.CreateNew throws.
			WriteFileBytes(data, filePath, fileMode);
		}

		public byte[] LoadFile(string filename)
		{
			var filePath = Path.Combine(GetRootPath(), filename);

			return ReadFileBytes(filePath);
		}
		#endregion

		#region Static methods

		public static void WriteFileBytes(byte[] data, string filePath, FileMode fileMode)
		{
			using (var fileStream = new FileStream(filePath, fileMode))
			{
				fileStream.Write(data, 0, data.Length);
			}
		}

		public static byte[] ReadFileBytes(string filePath)
		{
			byte[] result;

			using (var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
			{
				// The buffer is sized from the file length so the whole file fits in one array. A
				// missing file throws FileNotFoundException under FileMode.Open.
				result = new byte[fileStream.Length];
				fileStream.Read(result, 0, result.Length);
			}

			return result;
		}
		#endregion

		#region Abstract methods

		public abstract string GetRootPath();
		#endregion
	}
}
