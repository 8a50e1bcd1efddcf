/*
 * Provides shared machinery for melody speaker command builders. Subclasses implement AppendSound,
 * AppendSoundData and MaxVolumeLevel, and use the protected helpers to add bytes to one list that
 * Commands copies out. Sound numbers become fixed byte sequences through a lookup table. Tone
 * indexes 0 to 15 are first mapped to sound numbers and then take the same path. ResolveVolume
 * turns the SoundSetting sentinel volumes into device levels, and BuildUnchangeableMessage formats
 * parameter names for an error text.
 */
using System.Text;
using System.Collections.Generic;
using MivaDex.StarIOExtension;

internal abstract partial class MelodySpeakerCommandBuilderBase : IMelodySpeakerCommandBuilder
{
	/// <summary>
	/// Set by the constructor through CommandList. A subclass may replace it through the protected
	/// setter, and Commands then reads the new list.
	/// </summary>
	private List<byte> buffer;

	public MelodySpeakerCommandBuilderBase()
	{
		CommandList = new List<byte>();
	}

	public byte[] Commands
	{
		get { return CommandList.ToArray(); }
	}

	protected List<byte> CommandList
	{
		get { return buffer; }
		set { buffer = value; }
	}

	protected abstract int MaxVolumeLevel
	{
		get;
	}

	public abstract void AppendSound(SoundSetting soundSetting);

	public abstract void AppendSoundData(byte[] soundData, SoundSetting soundSetting);

	protected void AddByte(byte data)
	{
		CommandList.Add(data);
	}

	protected void AddBytes(byte[] data)
	{
		CommandList.AddRange(data);
	}

	protected void AppendSoundCode(byte soundNumber)
	{
		this.AppendSoundCodes(new byte[] { soundNumber });
	}

	/// <summary>
	/// A number with no entry in the table is skipped silently, appending nothing and raising no
	/// error.
	/// </summary>
	protected void AppendSoundCodes(byte[] soundNumbers)
	{
		foreach (byte soundNumber in soundNumbers) {
			if (PresetSoundNumberCommands.ContainsKey(soundNumber)) {
				byte[] command = PresetSoundNumberCommands [soundNumber];
				this.AddBytes(command);
			}
		}
	
	}

	/// <summary>
	/// A new dictionary is built on every read. Each entry holds two seven-byte sequences, 14 bytes
	/// in all.
	/// </summary>
	private static Dictionary<byte, byte[]> PresetSoundNumberCommands
	{
		get
		{
			Dictionary<byte, byte[]> dic = new Dictionary<byte, byte[]>();

			dic.Add(0, new byte[]{
				0x1b,0x1d,0x19,0x11,0x02,0x09,0x01,
				0x1b,0x1d,0x19,0x12,0x02,0x01,0x00
			});

			dic.Add(1, new byte[]{
				0x1b,0x1d,0x19,0x11,0x02,0x08,0x02,
				0x1b,0x1d,0x19,0x12,0x02,0x01,0x00
			});

			dic.Add(3, new byte[]{
				0x1b,0x1d,0x19,0x11,0x02,0x07,0x03,
				0x1b,0x1d,0x19,0x12,0x02,0x01,0x00
			});

			dic.Add(7, new byte[]{
				0x1b,0x1d,0x19,0x11,0x02,0x06,0x04,
				0x1b,0x1d,0x19,0x12,0x02,0x01,0x00
			});

			dic.Add(15, new byte[]{
				0x1b,0x1d,0x19,0x11,0x02,0x05,0x05,
				0x1b,0x1d,0x19,0x12,0x02,0x01,0x00
			});

			dic.Add(16, new byte[]{
				0x1b,0x1d,0x19,0x11,0x02,0x04,0x01,
				0x1b,0x1d,0x19,0x12,0x02,0x02,0x00
			});

			dic.Add(31, new byte[]{
				0x1b,0x1d,0x19,0x11,0x02,0x04,0x06,
				0x1b,0x1d,0x19,0x12,0x02,0x01,0x00
			});

			dic.Add(49, new byte[]{
				0x1b,0x1d,0x19,0x11,0x02,0x03,0x02,
				0x1b,0x1d,0x19,0x12,0x02,0x02,0x00
			});

			dic.Add(56, new byte[]{
				0x1b,0x1d,0x19,0x11,0x02,0x03,0x03,
				0x1b,0x1d,0x19,0x12,0x02,0x02,0x00
			});

			dic.Add(63, new byte[]{
				0x1b,0x1d,0x19,0x11,0x02,0x03,0x07,
				0x1b,0x1d,0x19,0x12,0x02,0x01,0x00
			});

			dic.Add(121, new byte[]{
				0x1b,0x1d,0x19,0x11,0x02,0x02,0x04,
				0x1b,0x1d,0x19,0x12,0x02,0x02,0x00
			});

			dic.Add(127, new byte[]{
				0x1b,0x1d,0x19,0x11,0x02,0x02,0x08,
				0x1b,0x1d,0x19,0x12,0x02,0x01,0x00
			});

			dic.Add(170, new byte[]{
				0x1b,0x1d,0x19,0x11,0x02,0x01,0x01,
				0x1b,0x1d,0x19,0x12,0x02,0x05,0x00
			});

			dic.Add(238, new byte[]{
				0x1b,0x1d,0x19,0x11,0x02,0x01,0x03,
				0x1b,0x1d,0x19,0x12,0x02,0x03,0x00
			});

			dic.Add(247, new byte[]{
				0x1b,0x1d,0x19,0x11,0x02,0x01,0x04,
				0x1b,0x1d,0x19,0x12,0x02,0x02,0x00
			});

			dic.Add(251, new byte[]{
				0x1b,0x1d,0x19,0x11,0x02,0x01,0x05,
				0x1b,0x1d,0x19,0x12,0x02,0x02,0x00
			});

			dic.Add(253, new byte[]{
				0x1b,0x1d,0x19,0x11,0x02,0x01,0x06,
				0x1b,0x1d,0x19,0x12,0x02,0x02,0x00
			});

			dic.Add(254, new byte[]{
				0x1b,0x1d,0x19,0x11,0x02,0x01,0x07,
				0x1b,0x1d,0x19,0x12,0x02,0x02,0x00
			});

			dic.Add(255, new byte[]{
				0x1b,0x1d,0x19,0x11,0x02,0x01,0x09,
				0x1b,0x1d,0x19,0x12,0x02,0x01,0x00
			});

			return dic;
		}
	}

	protected void AppendToneCode(byte presetSoundNumber)
	{
		this.AppendToneCodes(new byte[] { presetSoundNumber });
	}

	/// <summary>
	/// Each tone index is translated to a sound number and passed on to AppendSoundCode. Example:
	/// index 4 maps to 15, so the 14 bytes stored under 15 are appended. Indexes of 16 or more map
	/// to nothing and are dropped.
	/// </summary>
	protected void AppendToneCodes(byte[] presetSoundNumbers)
	{
		foreach (byte presetSoundNumber in presetSoundNumbers) {
			if (PresetSoundNumberIndexes.ContainsKey(presetSoundNumber)) {
				byte pi = PresetSoundNumberIndexes [presetSoundNumber];
				this.AppendSoundCode(pi);
			}
		}
	}

	/// <summary>
	/// Covers indexes 0 to 15 only. Sound numbers 253, 254 and 255 have byte sequences but no index
	/// here, so only direct AppendSoundCode or AppendSoundCodes calls reach them.
	/// </summary>
	private static Dictionary<byte, byte> PresetSoundNumberIndexes
	{
		get
		{
			return new Dictionary<byte, byte>() {
				{0, 0},
				{1, 1},
				{2, 3},
				{3, 7},
				{4, 15},
				{5, 16},
				{6, 31},
				{7, 49},
				{8, 56},
				{9, 63},
				{10, 121},
				{11, 127},
				{12, 170},
				{13, 238},
				{14, 247},
				{15, 251}
			};
		}
	}

	/// <summary>
	/// Only the three SoundSetting sentinels are translated, and the max sentinel takes the
	/// subclass's MaxVolumeLevel. Any other value, negative or too large, comes back unchanged, so
	/// range checks belong to the caller.
	/// </summary>
	protected int ResolveVolume(int volume)
	{
		int val;
		if (volume == SoundSetting.VolumeOff) {
			val = VolumeOff;
		} else if (volume == SoundSetting.VolumeMin) {
			val = VolumeMin;
		} else if (volume == SoundSetting.VolumeMax) {
			val = MaxVolumeLevel;
		} else {
			val = volume;
		}
		return val;
	}

	/// <summary>
	/// Joins the names with ", " inside parentheses after a fixed sentence. Example: {"Delay",
	/// "Interval"} ends in "(Delay, Interval)", and an empty array ends in "()".
	/// </summary>
	protected string BuildUnchangeableMessage(string[] notSupportedParameterNames)
	{
		StringBuilder message = new StringBuilder();

		message.Append("Not allowed to change below parameter(s) in this model. (");

		for (int i = 0; i < notSupportedParameterNames.Length; i++) {
			string pn = notSupportedParameterNames [i];
			message.Append(pn);
			if (i != notSupportedParameterNames.Length - 1) {
				message.Append(", ");
			}
		}

		message.Append(")");

		return message.ToString();
	}
}
