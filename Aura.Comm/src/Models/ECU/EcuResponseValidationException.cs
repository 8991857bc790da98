/*
 * Exception for a rejected ECU reply, carrying either a RequestError or a text reason, each
 * prefixed by its own resource string.
 */
using System;
using Aura.Comm.Resources;
using Aura.Core.Common.Interfaces;

namespace Aura.Comm.Models.ECU
{
	public class EcuResponseValidationException : Exception
	{
		public RequestError? Error { get; }

		public string ErrorCode
		{
			get
			{
				// An error value of 10 gives "0x0A"; the string constructor leaves Error unset, so
				// this returns null.
				if (!this.Error.HasValue) return null;
				return "0x" + ((byte) this.Error.Value).ToString("X2");
			}
		}

		public EcuResponseValidationException(RequestError? error)
			: base(string.Format("{0} {1}", Strings.ErrorReceived, error))
		{
			this.Error = error;
		}

		public EcuResponseValidationException(string error)
			: base(string.Format("{0} {1}", Strings.Petrol2GasReason, error))
		{
		}
	}
}
