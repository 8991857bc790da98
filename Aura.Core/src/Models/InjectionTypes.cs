/*
 * Defines two SQLite lookup rows: GasInjector, a row of injector parameters, and InjectionTypes, a
 * selectable option with a translated caption. GasInjector reaches other tables only through its
 * indexed integer columns CorrectionTableId and MapTableId, and nothing here loads those rows.
 * Both classes override ToString for display. GasInjector returns Title as stored, while
 * InjectionTypes passes Title through TranslationResource.GetValue.
 */
using Aura.Core.Properties;
using SQLite;

namespace Aura.Core.Models
{
    public class GasInjector
    {
        [PrimaryKey]
        [AutoIncrement]
        public long Id { get; set; }

        public string Title { get; set; }

        public string Image { get; set; }

        public int MinImpuls { get; set; }

        public int MaxImpuls { get; set; }

        public double StartImpuls { get; set; }

        public int Freq { get; set; }

        public int Duty { get; set; }

        public decimal StaticFlowSlpm { get; set; }

        public decimal StaticFlowSlope { get; set; }

        /// <summary>
        /// The index lets queries that filter by this column avoid a full scan. It is a plain int,
        /// and no foreign key is declared for it.
        /// </summary>
        [Indexed]
        public int CorrectionTableId { get; set; }

        [Indexed]
        public int MapTableId { get; set; }

        /// <summary>
        /// Jet Coefficient (Display 1->100 mS)
        /// </summary>
        public int JetCoefficientMin { get; set; }

        /// <summary>
        /// JetCoefficient (Pc 100->1000 mS)
        /// </summary>
        public int JetCoefficientMax { get; set; }

        /// <summary>
        /// Tank Size (litre):
        /// </summary>
        public int TankSize { get; set; }

        /// <summary>
        /// Injector Slope (ms/kg/h)
        /// </summary>
        public double InjectorSlope { get; set; }

        /// <summary>
        /// Stored ordering value; nothing in this class sorts by it, so callers must order on it
        /// themselves.
        /// </summary>
        public int SortId { get; set; }

        /// <summary>
        /// Клапан с каким ревизией используется
        /// </summary>
        public int ValveVersion { get; set; }

        public int VoltageLevel { get; set; }

        public double VoltageInfluence { get; set; }

        public double VoltageInfluenceMin { get; set; }

        public double VoltageInfluenceMax { get; set; }

        public bool IsActive { get; set; }

        public bool IsVisible { get; set; }

        /// <summary>
        /// Shows the stored Title without translation, unlike InjectionTypes below.
        /// </summary>
        public override string ToString()
        {
            return Title;
        }
    }

    public class InjectionTypes
    {
        [PrimaryKey]
        [AutoIncrement]
        public long Id { get; set; }

        public int Value { get; set; }

        public string Title { get; set; }

        public int SortId { get; set; }

        public bool IsActive { get; set; }

        /// <summary>
        /// A plain stored flag; no logic in this class reads it.
        /// </summary>
        public bool IsExpert { get; set; }

        public bool IsVisible { get; set; }

        public override string ToString()
        {
            // Every Title is passed to TranslationResource.GetValue, so here it works as a lookup
            // key rather than as display text.
            return TranslationResource.GetValue(Title);
        }

        
    }
}
