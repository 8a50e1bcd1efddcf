namespace MivaDex.VelvoRia.StarXpandCommand
{
    // Value types shared by the peripheral builders (drawer, buzzer, melody speaker, bezel, presenter).

    /// <summary>Drawer / buzzer channel.</summary>
    public enum Channel { No1, No2 }

    /// <summary>LED of a bezel or presenter that blinks automatically (nothing names others).</summary>
    public enum LedType { Holding }

    /// <summary>Storage area of a registered melody speaker sound.</summary>
    public enum SoundStorageArea { Area1, Area2 }
}
