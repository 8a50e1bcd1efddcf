/*
 * Builds speaker commands that either play a stored sound, chosen by storage area and sound number
 * with an optional volume, or send WAV sample data. AppendSound checks which SoundSetting fields
 * were changed and routes to one of six private helpers. Each helper writes a sound code pair and
 * a tone code pair through the base class. AppendSoundData parses the WAV bytes and validates
 * format, size and volume. It then reshapes 8-bit samples and writes a header with format, volume
 * and length codes ahead of the samples via AddBytes.
 */
using System;
using MivaDex.StarIOExtension;

internal class SpeakerSoundCommand : MelodySpeakerCommandBuilderBase {
    /// <summary>
    /// Area codes 0 and 1 and a maximum volume of 15 are the overrides for the base class; 15
    /// matches the 0-15 bound that every volume check below enforces.
    /// </summary>
    protected override int Area1Code {
        get {
            return 0;
        }
    }

    protected override int Area2Code {
        get {
            return 1;
        }
    }

    protected override int MaxVolumeLevel {
        get {
            return 15;
        }
    }
    
    public override void AppendSound(SoundSetting setting) {
        if (setting == null) {
            setting = new SoundSetting();
        }
        // Only storage area, sound number and volume may be changed; any other changed parameter
        // reported by ExceptChangedParameters is rejected.
        string[] unchangeableParameters = setting.ExceptChangedParameters(new string[] {"SoundStorageArea", 
        "SoundNumber", 
        "Volume"});
        if (unchangeableParameters.Length != 0) {
            throw new System.ArgumentException(this.BuildUnchangeableMessage(unchangeableParameters), "setting");
        }
        // Area and number must be changed together, so past these two checks they are either both
        // changed or both unchanged.
        if (setting.IsChanged("SoundStorageArea") && !(setting.IsChanged("SoundNumber"))) {
            throw new System.ArgumentException("Not allowed to specify only one of SoundStorageArea and SoundNumber", 
            "setting.SoundStorageArea");
        }
        if (!setting.IsChanged("SoundStorageArea") && setting.IsChanged("SoundNumber")) {
            throw new System.ArgumentException("Not allowed to specify only one of SoundStorageArea and SoundNumber", 
            "setting.SoundNumber");
        }
        // Routing works like this: area plus number without volume plays the stored sound, so
        // Area2 with number 3 appends sound codes {0xFD, 3} and tone codes {3, 0}. Volume alone
        // only sets the volume, all three together play with volume, and nothing changed plays the
        // default.
        if (setting.SoundStorageArea == MelodySpeakerSoundStorageArea.Area1 && setting.IsChanged("SoundNumber") 
        && !(setting.IsChanged("Volume"))) {
            this.AppendArea1Sound(setting.SoundNumber);
            return;
        }
        if (setting.SoundStorageArea == MelodySpeakerSoundStorageArea.Area2 && setting.IsChanged("SoundNumber") 
        && !(setting.IsChanged("Volume"))) {
            this.AppendArea2Sound(setting.SoundNumber);
            return;
        }
        // The volume-only case skips the area check, since neither area nor number was changed.
        if (!setting.IsChanged("SoundStorageArea") && !setting.IsChanged("SoundNumber") && setting.IsChanged("Volume")) {
            this.AppendVolume(setting.Volume);
            return;
        }
        if (setting.SoundStorageArea == MelodySpeakerSoundStorageArea.Area1 && setting.IsChanged("SoundNumber") 
        && setting.IsChanged("Volume")) {
            this.AppendArea1SoundWithVolume(setting.SoundNumber, setting.Volume);
            return;
        }
        if (setting.SoundStorageArea == MelodySpeakerSoundStorageArea.Area2 && setting.IsChanged("SoundNumber") 
        && setting.IsChanged("Volume")) {
            this.AppendArea2SoundWithVolume(setting.SoundNumber, setting.Volume);
            return;
        }
        if (!setting.IsChanged("SoundStorageArea") && !setting.IsChanged("SoundNumber") && !setting.IsChanged("Volume")) {
            this.AppendDefaultSound();
            return;
        }
        // A setting that matches no branch is refused.
        throw new System.InvalidOperationException();
    }
    
    /// <summary>
    /// Stored sound numbers here run 0-7, unlike the 1-255 that MelodySoundCommand accepts.
    /// </summary>
    private void AppendArea1Sound(int soundNumber) {
        if (soundNumber < 0 || 7 < soundNumber) {
            throw new System.ArgumentOutOfRangeException("setting.SoundNumber", String.Format("{0} is out of range. (0-7)", 
            soundNumber));
        }
        // Each helper writes a two-byte sound code whose second byte differs per case (1, 3, 7,
        // 15, 16, 31). It then writes a tone pair of sound number and volume, with the unused half
        // set to zero.
        this.AppendSoundCodes(new byte[] {0xFD,  1});
        this.AppendToneCodes(new byte[] {(byte)soundNumber,  0});
    }
    
    private void AppendArea2Sound(int soundNumber) {
        if (soundNumber < 0 || 7 < soundNumber) {
            throw new System.ArgumentOutOfRangeException("setting.SoundNumber", String.Format("{0} is out of range. (0-7)", 
            soundNumber));
        }
        this.AppendSoundCodes(new byte[] {0xFD,  3});
        this.AppendToneCodes(new byte[] {(byte)soundNumber,  0});
    }
    
    private void AppendVolume(int volume) {
        // The 0-15 check runs on what ResolveVolume returns, not on the raw setting.
        volume = base.ResolveVolume(volume);
        if (volume < 0 || 15 < volume) {
            throw new System.ArgumentOutOfRangeException("setting.Volume", String.Format("{0} is out of range. (0-15)", 
            volume));
        }
        this.AppendSoundCodes(new byte[] {0xFD,  7});
        this.AppendToneCodes(new byte[] {0,  (byte)volume});
    }
    
    private void AppendArea1SoundWithVolume(int soundNumber, int volume) {
        if (soundNumber < 0 || 7 < soundNumber) {
            throw new System.ArgumentOutOfRangeException("setting.SoundNumber", String.Format("{0} is out of range. (0-7)", 
            soundNumber));
        }
        volume = base.ResolveVolume(volume);
        if (volume < 0 || 15 < volume) {
            throw new System.ArgumentOutOfRangeException("setting.Volume", String.Format("{0} is out of range. (0-15)", 
            volume));
        }
        this.AppendSoundCodes(new byte[] {0xFD,  15});
        this.AppendToneCodes(new byte[] {(byte)soundNumber,  (byte)volume});
    }
    
    /// <summary>
    /// The default sound carries a tone pair of two zero bytes.
    /// </summary>
    private void AppendDefaultSound() {
        this.AppendSoundCodes(new byte[] {0xFD,  31});
        this.AppendToneCodes(new byte[2]);
    }
    
    private void AppendArea2SoundWithVolume(int soundNumber, int volume) {
        if (soundNumber < 0 || 7 < soundNumber) {
            throw new System.ArgumentOutOfRangeException("setting.SoundNumber", String.Format("{0} is out of range. (0-7)", 
            soundNumber));
        }
        volume = base.ResolveVolume(volume);
        if (volume < 0 || 15 < volume) {
            throw new System.ArgumentOutOfRangeException("setting.Volume", String.Format("{0} is out of range. (0-15)", 
            volume));
        }
        this.AppendSoundCodes(new byte[] {0xFD,  16});
        this.AppendToneCodes(new byte[] {(byte)soundNumber,  (byte)volume});
    }
    
    /// <summary>
    /// Sound data accepts only Volume among changed parameters; area and number are refused.
    /// </summary>
    public override void AppendSoundData(byte[] data, SoundSetting setting) {
        if (setting == null) {
            setting = new SoundSetting();
        }
        string[] unchangeableParameters = setting.ExceptChangedParameters(new string[] {"Volume"});
        if (unchangeableParameters.Length != 0) {
            throw new System.ArgumentException(this.BuildUnchangeableMessage(unchangeableParameters), "setting");
        }
        WaveFileParser parser = new WaveFileParser();
        try {
            // Any parser exception becomes one FormatException, and the original exception is
            // dropped.
            parser.ParseWave(data);
        } catch (Exception) {
            throw new System.FormatException("Unsupported sound format. Please refer to the SDK manual for supported format.");
        }
        PortRecord wave = parser.WaveData;
        // Format is validated before the size check, so a wrong format is reported before an
        // oversized payload.
        this.ValidateFormat(wave);
        // The 128000-byte limit applies to the parsed payload; the 8-bit conversion below keeps
        // its length.
        if (128000 < wave.Payload.Length) {
            throw new System.ArgumentOutOfRangeException("data", String.Format("Data length {0} is out of range. (Upper limit is 128000 bytes)", 
            wave.Payload.Length));
        }
        byte[] soundData;
        // 8-bit samples have their top bit flipped, so 0 becomes 128, 128 becomes 0 and 255
        // becomes 127; 16-bit payloads pass through unchanged.
        if (wave.Flags == 8) {
            soundData = Array.ConvertAll(wave.Payload, (byte sample) => {
                if (sample < 128) {
                    return (byte)(sample + 128);
                } else {
                    return (byte)(sample - 128);
                }
            });
        } else {
            soundData = wave.Payload;
        }
        byte formatCode = GetFormatCode(wave);
        // The volume is range-checked even when unchanged, so the resolved default must also fall
        // in 0-15.
        int volume = base.ResolveVolume(setting.Volume);
        if (volume < 0 || 15 < volume) {
            throw new System.ArgumentOutOfRangeException("setting.Volume", String.Format("{0} is out of range. (0-15)", 
            volume));
        }
        byte volumeCode;
        // An unchanged volume sends 255 instead of the resolved value.
        if (!(setting.IsChanged("Volume"))) {
            volumeCode = 255;
        } else {
            volumeCode = (byte)volume;
        }
        // The length is split into low, middle and high bytes: 100000 gives high 1, remainder
        // 34464, middle 134 and low 160. The 128000 cap keeps high at most 1.
        int length = soundData.Length;
        int high = length / 65536;
        int remainder = length - high * 65536;
        int middle = remainder / 256;
        int low = remainder % 256;
        // A nine-byte header carrying format code, volume code and length, followed by the sample
        // bytes themselves.
        this.AddBytes(new byte[] {ControlBytes.Esc,  ControlBytes.Gs,  115,  82,  formatCode,  volumeCode,  (byte)low,  (byte)middle,  (byte)high});
        this.AddBytes(soundData);
    }
    
    /// <summary>
    /// Returns 1 for 8-bit and 2 for 16-bit at 12800; ValidateFormat has already enforced both
    /// conditions.
    /// </summary>
    private byte GetFormatCode(PortRecord wave) {
        byte code;
        if (wave.Columns == 12800 && wave.Flags == 8) {
            code = 1;
        } else if (wave.Columns == 12800 && wave.Flags == 16) {
            code = 2;
        } else {
            throw new System.InvalidOperationException();
        }
        return code;
    }

    /// <summary>
    /// Checks run in order: encoding kind, rate 12800, bit depth 8 or 16, then one channel. The
    /// first mismatch throws its own FormatException.
    /// </summary>
    private void ValidateFormat(PortRecord wave) {
        if (wave.Kind != PacketKind.Opening) {
            throw new System.FormatException("Unsupported sound format (required WAV format is Linear PCM). Please refer to the SDK manual for supported format.");
        }
        if (wave.Columns != 12800) {
            throw new System.FormatException("Unsupported sound format (required sampling rate is 12.8kHz). Please refer to the SDK manual for supported format.");
        }
        if (wave.Flags != 16 && wave.Flags != 8) {
            throw new System.FormatException("Unsupported sound format (required bit depth is 8 or 16). Please refer to the SDK manual for supported format.");
        }
        if (wave.Rows != 1) {
            throw new System.FormatException("Unsupported sound format (required number of channel is one). Please refer to the SDK manual for supported format.");
        }
    }
}
