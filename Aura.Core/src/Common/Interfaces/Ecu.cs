namespace Aura.Core.Common.Interfaces
{
    #region Service mode parameters

    /// <summary>
    /// 0 is Undefined, the code of a fault reply that carries no error byte.
    /// </summary>
    public enum RequestError
    {
        Timeout = 0x01,
        BadCrc = 0x02,
        UnknownDataType = 0x03,
        UnknownPayload = 0x04,
        UnknownDataLength = 0x05,
        UnknownParameterId = 0x06,
        EEPROMWriteError = 0x07,
        EEPROMReadError = 0x08,
        EEPROMSizeLimitation = 0x09,
        FlashWriteError = 0x0A,
        BadFlashCRC = 0x0B,
        BadRowNr = 0x0C,
        GoToPetrol = 0x0D,
        NotAvailableInThisFW = 0x0E,
        Unable2GasDueError = 0x0F,
        AdaptationInProgress = 0x10,

        // Names of the newer protocol.
        Undefined = 0x00,
        BlockCrcError = BadFlashCRC,
        FailureConditionsNotMet = GoToPetrol,
        DeviceNotSupportProtocol = NotAvailableInThisFW,
        NotAvailableInFWVersion = NotAvailableInThisFW,
        NotEnoughGasLevel = Unable2GasDueError,
        LessBattaryVoltage = 0x11,
        StopFunctionIsNotWorking = 0x12,
        VersionNotSupported = 0x13
    }

    #endregion

    #region Error

    /// <summary>
    /// Single-bit values in a long, combinable with OR. The enum is not marked [Flags], so ToString
    /// does not list combined names.
    /// </summary>
    public enum Petrol2GasErrors : long
    {
        /// <summary>
        /// All 63 low bits are set, so it overlaps every other flag. Test it by equality: (value
        /// &amp; errEEPROMRead) is nonzero for it too.
        /// </summary>
        errUnkonwError2Gas = 0x7FFFFFFFFFFFFFFF, //У команды на перевод
        errEEPROMRead = 0x0000000000000001, //Eeprom отсутствует или битый
        errEEPROMWrite = 0x0000000000000002, //проблема записи.
        errInjectionTab = 0x0000000000000004, //Таблица угла открытия для фаз. впрыска содержит не корректные данные
        errFuelChangeTab = 0x0000000000000008, //Таблица времен впрыска ведущего канала при переходе бенз. газ "битая"
        errSensorsTab = 0x0000000000000010, //Таблица корректировки текущей степени открытия дросселя «битая»
        errRpmCorrTable = 0x0000000000000020, //Таблица корректировка времени впрыска в зависимости от числа оборотов «битая»
        errMAPConnection = 0x0000000000000040, //Потеря соединения с датчиком MAP
        errCurvePoints = 0x0000000000000080, //Таблица «точек функциональной кривой» бенз. битая
        errGasTempCorrTable = 0x0000000000000100, //Таблица коррекции редуктора в зависимости от его температуры «битая»
        errDiffPressCorrTable = 0x0000000000000200, //Таблица коррекции редуктора в зависимости от перепада давлений «битая»
        errServiceTimeOff = 0x0000000000000400, //Время сервисного регулярного обслуживания закончилось.
        errFatalStop = 0x0000000000000800, //Фатальная ошибка, подача заблокирована
        errNoIgnition = 0x0000000000001000, //Зажигание не было включено
        errUnknownHwVer = 0x0000000000002000, //Не определено аппаратное исполнение
        errBadCondotions2Gas = 0x0000000000004000, //Не выполнены условия для перевода на газ
        /// <summary>
        /// Highest single flag at bit 15, so all single-bit flags fit in the low 16 bits.
        /// </summary>
        errBootingTime = 0x0000000000008000
    };// Время старта двигателя превысило лимит

    #endregion
}
