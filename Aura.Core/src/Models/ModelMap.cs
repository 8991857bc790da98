using SQLite;

namespace Aura.Core.Models
{
    /// <summary>
    /// Minimum reducer temperature before points are collected ("min_red_temp" of command 0x22).
    /// </summary>
    public class MMMinTemperature
    {
        [PrimaryKey]
        [AutoIncrement]
        public long Id { get; set; }

        public int Value { get; set; }

        public string Title { get; set; }

        public override string ToString()
        {
            return Title;
        }
    }

    /// <summary>
    /// "adaptation_progress_status" of command 0x23. Above WaitingCommand the adaptation runs
    /// (EcuControlService.SetAdaptationProgress colours the adaptation icon so).
    /// </summary>
    public enum ModelMapStatus
    {
        WaitingCommand = 0x01,
        CollectingPetrolPoints = 0x02,
        AveragingPetrolMap = 0x03,
        CollectingGasPoints = 0x04,
    }

    /// <summary>
    /// First byte of a two-byte command 0x23 request: 0x07 sets the progress status to the second
    /// byte (EcuControlService.StopAdaptation sends 0x07, WaitingCommand).
    /// </summary>
    public enum MMAdaptationProgress
    {
        StartAdaptation = 0x07,
    }

    /// <summary>
    /// First byte of a two-byte command 0x23 request that sets one collection time to the second
    /// byte; the same numbers identify the reset buttons of the model-map settings window.
    /// </summary>
    public enum MMPointsCollectionTimeType
    {
        Petrol = 0x03,
        Gas = 0x04,
        PetrolMap = 0x05,
        GasAdaptation = 0x06,
    }

    /// <summary>
    /// The same "adaptation_progress_status" as the adaptation step names it: Stopped is
    /// WaitingCommand (not running), Start begins collecting petrol points, Loaded is the state
    /// after the petrol points are collected and averaged into the map.
    /// </summary>
    public enum MMAdaptivityProgress
    {
        Stopped = 0x01,
        Start = 0x02,
        Loaded = 0x03,
    }

    /// <summary>
    /// First byte of the two-byte command 0x23 request of the adaptation step (the same 0x07 as
    /// MMAdaptationProgress.StartAdaptation): the second byte sets the progress status.
    /// </summary>
    public enum MMAdaptationEnableOption
    {
        Start = 0x07,
    }
}
