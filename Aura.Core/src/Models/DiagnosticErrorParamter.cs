using Aura.Core.Common.Interfaces;

namespace Aura.Core.Models
{
    /// <summary>
    /// One error the unit reports, with the parameters of its status (0xF3), counter (0xF4) and
    /// action (0xF5) attached after they are read.
    /// </summary>
    public class DiagnosticErrorParamter
    {
        public DiagnosticErrorParamter(byte command, string key, int code, DiagnosticError error, IEcuParameter parameter)
        {
            Command = command;
            Key = key;
            Code = code;
            Error = error;
            Parameter = parameter;
        }

        public DiagnosticErrorParamter(byte command, string key, int code, DiagnosticError error, int order)
        {
            Command = command;
            Key = key;
            Code = code;
            Error = error;
            Order = order;
        }

        public byte Command { get; }

        public string Key { get; }

        public int Code { get; }

        public DiagnosticError Error { get; }

        public IEcuParameter Parameter { get; }

        public int Order { get; }

        public IEcuParameter ActionModel { get; set; }

        public IEcuParameter CounterStatusModel { get; set; }

        public IEcuParameter ErrorStatusModel { get; set; }
    }
}
