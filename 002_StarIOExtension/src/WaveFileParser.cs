/*
 * Reads WAVE file bytes into a PortRecord. It checks for the RIFF and WAVE markers, then reads a
 * run of fixed-size integers after the fmt marker, then the size and bytes after the data marker.
 * WaveData is reset to the default first, so if any step throws it stays default. It is replaced
 * only after every read has succeeded.
 */
using System;
using System.Text;
using System.Linq;

internal class WaveFileParser
{
	private static readonly string RiffString = "RIFF";
	private static readonly string WaveString = "WAVE";
	private static readonly string FmtString = "FMT ";
	private static readonly string DataString = "DATA";

	public WaveFileParser()
	{
		WaveData = default(PortRecord);
	}

	public PortRecord WaveData { get; set; }

	public void ParseWave(byte[] fileData)
	{
		WaveData = default(PortRecord); //Default

		PortRecord wf = default(PortRecord);

		// ASCII decoding gives one character per byte, so an index found in s is also a byte
		// offset into fileData. The RIFF and WAVE checks match anywhere in the data and are
		// case-sensitive. The fmt and data searches use an upper-cased copy and so ignore case.
		string s = Encoding.ASCII.GetString(fileData);


		if (!s.Contains(WaveFileParser.RiffString)) {
			throw new System.IO.InvalidDataException("Not a WAVE file data. (No RIFF Header)"); //WAVEファイル（RIFFヘッダ）ではありません。
		}

		if (!s.Contains(WaveFileParser.WaveString)) {
			throw new System.IO.InvalidDataException("Not a WAVE file data. (No WAVE Header)"); //WAVEファイル（WAVEヘッダ）ではありません。
		}

		int fmtIndex = s.ToUpper().IndexOf(FmtString);

		if (fmtIndex < 0) {
			throw new System.IO.InvalidDataException("Not a WAVE file data. (No FMT Header)"); //WAVEファイル（FMTヘッダ）ではありません。
		}

		int pointer;

		pointer = fmtIndex + FmtString.Length;

		// Seven integers follow the marker, at 4, 2, 2, 4, 4, 2 and 2 bytes, read in the machine's
		// byte order. BitConverter throws if fewer bytes remain than it needs.
		wf.Width = BitConverter.ToInt32((from i in fileData select i).Skip(pointer).Take(4).ToArray(), 0);
		pointer += 4;

		int format = BitConverter.ToInt16((from i in fileData select i).Skip(pointer).Take(2).ToArray(), 0);
		wf.Kind = ToPacketKind(format);
		pointer += 2;

		wf.Rows = BitConverter.ToInt16((from i in fileData select i).Skip(pointer).Take(2).ToArray(), 0);
		pointer += 2;

		wf.Columns = BitConverter.ToInt32((from i in fileData select i).Skip(pointer).Take(4).ToArray(), 0);
		pointer += 4;

		wf.Offset = BitConverter.ToInt32((from i in fileData select i).Skip(pointer).Take(4).ToArray(), 0);
		pointer += 4;

		wf.Length = BitConverter.ToInt16((from i in fileData select i).Skip(pointer).Take(2).ToArray(), 0);
		pointer += 2;

		wf.Flags = BitConverter.ToInt16((from i in fileData select i).Skip(pointer).Take(2).ToArray(), 0);


		int dataIndex = s.ToUpper().IndexOf(DataString);

		if (dataIndex < 0) {
			throw new System.IO.InvalidDataException("Not a WAVE file data. (No DATA Header)"); //WAVEファイル（DATAヘッダ）ではありません。
		}

		pointer = dataIndex + DataString.Length;
		int dataSize = BitConverter.ToInt32((from i in fileData select i).Skip(pointer).Take(4).ToArray(), 0);
		wf.Count = dataSize;
		pointer += 4;

		// If fewer than dataSize bytes follow, Payload holds only what is there, while Count keeps
		// the declared size.
		wf.Payload = (from i in fileData select i).Skip(pointer).Take(dataSize).ToArray();

		// Count divided by Offset, times 1000, truncated: Count 8000 and Offset 16000 give 500.
		wf.Checksum = (int)(((double)wf.Count) / ((double)wf.Offset) * 1000);

		WaveData = wf;
	}

	/// <summary>
	/// Only format values 1, 2, 5, 6 and 7 get their own kind; every other value becomes Idle.
	/// </summary>
	private PacketKind ToPacketKind(int val)
	{
		PacketKind re = PacketKind.Idle;
		switch (val) {
			case 1:
				re = PacketKind.Opening;
				break;
			case 2:
				re = PacketKind.Reading;
				break;
			case 5:
				re = PacketKind.Writing;
				break;
			case 6:
				re = PacketKind.Closing;
				break;
			case 7:
				re = PacketKind.Faulted;
				break;
		}
		return re;
	}
}
