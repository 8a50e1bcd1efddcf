/*
 * Builds the stored-melody playback command for a model that accepts no sound data. AppendSound
 * checks which SoundSetting fields were changed and their ranges, maps the storage area to 0 or 1,
 * and writes one fixed-length command through AddBytes. AppendSoundData always throws.
 */
using System;
using System.Collections.Generic;
using MivaDex.StarIOExtension;

internal class MelodySoundCommand : MelodySpeakerCommandBuilderBase {
    
    /// <summary>
    /// Each of the three overrides returns -1; AppendSound maps areas with its own table instead.
    /// </summary>
    protected override int Area1Code {
        get {
            return -1;
        }
    }
    
    protected override int Area2Code {
        get {
            return -1;
        }
    }
    
    protected override int MaxVolumeLevel {
        get {
            return -1;
        }
    }
    
    public override void AppendSound(SoundSetting setting) {
        if (setting == null) {
            setting = new SoundSetting();
        }
        // A nonempty result from ExceptChangedParameters for the five permitted names is rejected;
        // Volume is not among them.
        string[] unchangeableParameters = setting.ExceptChangedParameters(new string[] {"SoundStorageArea", 
        "SoundNumber", 
        "Count", 
        "Delay", 
        "Interval"});
        if (unchangeableParameters.Length != 0) {
            throw new System.ArgumentException(this.BuildUnchangeableMessage(unchangeableParameters), "setting");
        }
        // Area and number must be changed together; either one alone throws, naming the field that
        // was set.
        if (setting.IsChanged("SoundStorageArea") && !setting.IsChanged("SoundNumber")) {
            throw new System.ArgumentException("Not allowed to specify only one of SoundStorageArea and SoundNumber", 
            "setting.SoundStorageArea");
        }
        if (!setting.IsChanged("SoundStorageArea") && setting.IsChanged("SoundNumber")) {
            throw new System.ArgumentException("Not allowed to specify only one of SoundStorageArea and SoundNumber", 
            "setting.SoundNumber");
        }
        int soundNumber = setting.SoundNumber;
        // With neither set, number 1 is used with the setting's default area.
        if (!(setting.IsChanged("SoundNumber"))) {
            soundNumber = 1;
        } if (soundNumber < 1 || 255 < soundNumber) {
            throw new System.ArgumentOutOfRangeException("setting.SoundNumber", String.Format("{0} is out of range. (1-255)", 
            soundNumber));
        } if (setting.Count < 1 || 65535 < setting.Count) {
            throw new System.ArgumentOutOfRangeException("setting.Count", String.Format("{0} is out of range. (1-65535)", 
            setting.Count));
        } if (setting.Delay < 0 || 65535 < setting.Delay) {
            throw new System.ArgumentOutOfRangeException("setting.Delay", String.Format("{0} is out of range. (0-65535)", 
            setting.Delay));
        } if (setting.Interval < 0 || 65535 < setting.Interval) {
            throw new System.ArgumentOutOfRangeException("setting.Interval", String.Format("{0} is out of range. (0-65535)", 
            setting.Interval));
        }
        Dictionary<MelodySpeakerSoundStorageArea, byte> areaCodes = new Dictionary<MelodySpeakerSoundStorageArea, byte>() { 
        { MelodySpeakerSoundStorageArea.Area1, 0 }, 
        { MelodySpeakerSoundStorageArea.Area2, 1 }};
        // An area other than Area1 or Area2 throws KeyNotFoundException.
        byte areaCode = areaCodes[setting.SoundStorageArea];
        // Count, Delay and Interval go low byte first, so a Count of 300 becomes 44 then 1.
        this.AddBytes(new byte[] {ControlBytes.Esc, ControlBytes.Gs, 115, 79, 0, areaCode, (byte)soundNumber, (byte)(setting.Count % 256), (byte)(setting.Count / 256), (byte)(setting.Delay % 256), (byte)(setting.Delay / 256), 
        (byte)(setting.Interval % 256), (byte)(setting.Interval / 256)});
    }
    
    public override void AppendSoundData(byte[] data, SoundSetting setting) {
        throw new System.InvalidOperationException("Unsupported function in this model.");
    }
}
