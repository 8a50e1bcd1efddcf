using MivaDex.StarIOExtension;

/// <summary>
/// The other half of the partial class: the per-model storage area codes and the levels that the
/// SoundSetting volume sentinels resolve to.
/// </summary>
internal abstract partial class MelodySpeakerCommandBuilderBase
{
	protected abstract int Area1Code
	{
		get;
	}

	protected abstract int Area2Code
	{
		get;
	}

	/// <summary>
	/// SoundSetting.VolumeOff resolves to the silent level 0.
	/// </summary>
	protected int VolumeOff
	{
		get { return 0; }
	}

	/// <summary>
	/// SoundSetting.VolumeMin resolves to the lowest audible level 1.
	/// </summary>
	protected int VolumeMin
	{
		get { return 1; }
	}
}
