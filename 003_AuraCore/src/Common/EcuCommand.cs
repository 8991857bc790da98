namespace Aura.Core.Common
{
    /// <summary>
    /// Command codes, each fitting in one byte as IEcuRequest.Command expects. They are not
    /// declared in numeric order and have gaps (0x0B, 0x16), so rely only on the explicit values.
    /// </summary>
    public enum EcuCommand
    {
        UniqueNumber = 0x00,
        Init = 0x01,
        Info = 0x02,
        Diagnostic = 0x03,
        Mode = 0x04,
        Sensors = 0x05,
        GasValves = 0x06,
        InjectionSequence = 0x07,
        InjectionChange = 0x08,
        FuelChange = 0x09,
        SensorsChange = 0x0A,
        MapCurve = 0x0C,
        PetrolPoints = 0x0D,
        PetrolPointsGas = 0x0E,
        CorrectionTemp = 0x0F,
        CorrectionPress = 0x10,
        Debug = 0xDB,
        Faults = 0xF0,
        ResetDefault = 0x11,
        WorkingTimes = 0x12,
        AutoCalibrationResults = 0xC3,
        VehicleNumber = 0x15,
        MapTable = 0x1B,
        MapTableRpmHeaders = 0x19,
        MapTableTimeHeaders = 0x1A,
        MapTableCorrectionControl = 0x1C,
        PetrolAdaptationMapTable = 0x13,
        GasAdaptationMapTable = 0x14,
        AdaptationTableRpmHeader = 0x1F,
        AdaptationTableBarHeaders = 0x20,
        CorrectionMapTable = 0x21,
        ParametersGroup1 = 0x17,
        MapInfo = 0xFC,
        PultInfo = 0xFA,
        CorrectionsGet = 0x18,
        DiagnosticErrors = 0xF1,
        DiagnosticCodeStatus = 0xF3,
        DiagnosticCodeCount = 0xF4,
        DiagnosticCodeAction = 0xF5,
        FreezeFrame = 0xF7,
        TestValves = 0x1D,
        EmergencyMode = 0x1E,
        ModelMapSettings = 0x22,
        ModelMapTimesSettings = 0x23,
        ErrorIndication = 0xF9
    }
}
