/*
 * Describes one ECU parameter stored as a SQLite row, keeping a raw Value plus the Divider, limits
 * and display settings used to present it; properties marked Ignore are runtime state and are not
 * mapped to columns.
 */
using Aura.Core.Common.Interfaces;
using SQLite;

namespace Aura.Comm.Models.ECU
{
	public sealed class EcuParameter : IEcuParameter
	{
		public EcuParameter()
		{
			this.Size = 2;
			this.StringFormat = "N1";
			this.IsActive = this.IsEnabled = true;
		}

		/// <summary>
		/// Does not chain to the default constructor, so only Command and Value are copied, and
		/// Size, StringFormat and the flags keep type defaults.
		/// </summary>
		public EcuParameter(IEcuParameter parameter)
		{
			this.Command = parameter.Command;
			this.Value = parameter.Value;
		}

		[PrimaryKey]
		[AutoIncrement]
		public int Id { get; set; }

		public byte Command { get; set; }

		public int Index { get; set; }

		public int Size { get; set; }
		public string Key { get; set; }

		public long Value { get; set; }

		public decimal Divider { get; set; }

		/// <summary>
		/// Scales Value by Divider, with 0 meaning no scaling. For example, Value 125 with Divider
		/// 10 reads 12.5, and writing 12.57 stores 125 after truncation. Results outside the int
		/// range throw OverflowException.
		/// </summary>
		[Ignore]
		public decimal ValueDivided
		{
			get
			{
				if (this.Divider != 0.0m) return this.Value / this.Divider;

				return this.Value;
			}
			set
			{
				if (this.Divider != 0.0m)
				{
					this.Value = (int) (value*this.Divider);
					return;
				}

				this.Value = (int) value;
			}
		}

		public decimal Minimum { get; set; }

		public decimal Maximum { get; set; }

		public decimal Warning { get; set; }

		public bool IsExpertMode { get; set; }

		public int? Parentid { get; set; }

		public int? Payload { get; set; }

		[Ignore]
		public bool IsActive { get; set; }

		[Ignore]
		public bool IsEnabled { get; set; }

		[Ignore]
		public bool IsUnknown { get; set; }

		[Ignore]
		public object AdditionalData { get; set; }

		public string Group { get; set; }

		public string Title { get; set; }

		public int Type { get; set; }

		public string Icon { get; set; }

		public string StringFormat { get; set; }

		public string Tooltip { get; set; }

		public int FVersion { get; set; }

		public override string ToString()
		{
			return this.Key;
		}
	}
}
