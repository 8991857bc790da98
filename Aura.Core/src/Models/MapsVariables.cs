/*
 * Defines small SQLite lookup rows whose ToString supplies the text shown for each choice. Most
 * classes pair an auto-incremented Id with a Value and a Title, and many add SortId and IsActive.
 * ToString returns Title either as stored or passed through TranslationResource.GetValue, in which
 * case Title acts as a resource key. Several classes translate only the rows with particular Ids,
 * so for them the Id values stored in the database matter. The classes share no state and do not
 * call each other; OscWidgetsInfo alone computes a property, turning its stored Hex text into a
 * WPF Color.
 */
using System.Windows.Media;
using SQLite;

namespace Aura.Core.Models
{
    #region petrol map

    /// <summary>
    /// Title is returned as stored, and Value is a byte, so it holds 0 to 255.
    /// </summary>
    public class MapType
    {
        [PrimaryKey]
        [AutoIncrement]
        public long Id { get; set; }

        /// <summary>
        /// Id and Value are separate columns, so the code a row carries does not have to match its
        /// key.
        /// </summary>
        public byte Value { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// Nothing in these classes sorts by SortId; any ordering has to be applied by whoever
        /// queries the rows.
        /// </summary>
        public int SortId { get; set; }

        /// <summary>
        /// A plain stored flag; no logic in these classes reads IsActive.
        /// </summary>
        public bool IsActive { get; set; }

        public override string ToString()
        {
            return Title;
        }
    }

    /// <summary>
    /// Тип двигателя
    /// </summary>
    public class EngineType
    {
        [PrimaryKey]
        [AutoIncrement]
        public long Id { get; set; }

        public byte Value { get; set; }

        public string Title { get; set; }

        public int SortId { get; set; }

        public bool IsActive { get; set; }

        public override string ToString()
        {
            return Title;
        }
    }

    /// <summary>
    /// Пороговое значение напряжения для лямбд.
    /// </summary>
    public class LambdaType
    {
        [PrimaryKey]
        [AutoIncrement]
        public long Id { get; set; }

        /// <summary>
        /// Each threshold row carries two byte codes, Value and OscValue, alongside one Title.
        /// </summary>
        public byte Value { get; set; }

        public byte OscValue { get; set; }

        public string Title { get; set; }

        public int SortId { get; set; }

        public bool IsActive { get; set; }

        public override string ToString()
        {
            return Title;
        }
    }
    #endregion

    #region gas map

    /// <summary>
    /// Тип датчика уровня газа
    /// </summary>
    public class GasLevelSensorType
    {
        [PrimaryKey]
        [AutoIncrement]
        public long Id { get; set; }

        /// <summary>
        /// H/H value
        /// </summary>
        public int? ValueHH { get; set; }

        /// <summary>
        /// H/M value
        /// </summary>
        public int? ValueHM { get; set; }

        /// <summary>
        /// M/M value
        /// </summary>
        public int? ValueMM { get; set; }

        /// <summary>
        /// M/L value
        /// </summary>
        public int? ValueML { get; set; }

        /// <summary>
        /// L/L value
        /// </summary>
        public int? ValueLL { get; set; }

        /// <summary>
        /// Nullable like the five level values above, so a row can leave any of them as NULL in the
        /// table.
        /// </summary>
        public byte? Sensor_param { get; set; }

        public string Title { get; set; }

        public int SortId { get; set; }

        public bool IsActive { get; set; }

        public override string ToString()
        {
            return Title;
        }
    }

    /// <summary>
    /// Same shape as MapType: a byte Value and a Title returned as stored.
    /// </summary>
    public class RpmDivisorType
    {
        [PrimaryKey]
        [AutoIncrement]
        public long Id { get; set; }

        public byte Value { get; set; }

        public string Title { get; set; }

        public int SortId { get; set; }

        public bool IsActive { get; set; }

        public override string ToString()
        {
            return Title;
        }
    }
    #endregion

    #region petrol & gas

    /// <summary>
    /// Type of gas
    /// </summary>
    public class GasType
    {
        [PrimaryKey]
        [AutoIncrement]
        public long Id { get; set; }

        public byte Value { get; set; }

        public string Title { get; set; }

        public int SortId { get; set; }

        public bool IsActive { get; set; }

        public override string ToString()
        {
            return Title;
        }
     }

    /// <summary>
    /// Додаткові імпульси
    /// </summary>
    public class ExtraImpulsType
    {
        [PrimaryKey]
        [AutoIncrement]
        public long Id { get; set; }

        /// <summary>
        /// From here on, Value is an int rather than a byte, so the codes are not limited to 0 to
        /// 255.
        /// </summary>
        public int Value { get; set; }

        public string Title { get; set; }

        public int SortId { get; set; }

        public bool IsActive { get; set; }

        public override string ToString()
        {
           // For "Выключено" item translation (sqLite not supported Expression in SELECT)
            if (Id == 1)
            {
                // Only the row with Id 1 is looked up; every other Title is returned verbatim, so
                // any further translatable row needs its Id added to this test.
                return TranslationResource.GetValue(Title);
            }

            return Title;
        }

    }

    /// <summary>
    /// Follows the same rule as ExtraImpulsType, where only Id 1 is translated.
    /// </summary>
    public class ExtraInfluenceType
    {
        [PrimaryKey]
        [AutoIncrement]
        public long Id { get; set; }

        public int Value { get; set; }

        public string Title { get; set; }

        public int SortId { get; set; }

        public bool IsActive { get; set; }

        public override string ToString()
        {
            // For "Выключено" item translation (sqLite not supported Expression in SELECT)
            if (Id == 1)
            {
                return TranslationResource.GetValue(Title);
            }

            return Title;
        }

    }

    /// <summary>
    /// Unlike the classes around it, every row is translated, so each stored Title must work as a
    /// lookup key.
    /// </summary>
    public class SignalWireType
    {
        [PrimaryKey]
        [AutoIncrement]
        public long Id { get; set; }

        public int Value { get; set; }

        public string Title { get; set; }

        public int SortId { get; set; }

        public bool IsActive { get; set; }

        public override string ToString()
        {
            return TranslationResource.GetValue(Title);
        }
    }

    /// <summary>
    /// Has no Title and no ToString override. Each row ties a double Value to an OldByte and
    /// NewByte pair, with an optional FwVersion that is NULL when unset.
    /// </summary>
    public class RpmSensitivityTable
    {
        [PrimaryKey]
        [AutoIncrement]
        public long Id { get; set; }

        public double Value { get; set; }

        public int OldByte { get; set; }

        public int NewByte { get; set; }

        public int? FwVersion { get; set; }

        public bool IsActive { get; set; }
    }

    #endregion

    #region delay after switching to gas

    /// <summary>
    /// Условие перехода на газ
    /// </summary>
    public class ConditionDelayTime
    {
        [PrimaryKey]
        [AutoIncrement]
        public long Id { get; set; }

        public int Value { get; set; }

        public string Title { get; set; }

        public int SortId { get; set; }

        public bool IsActive { get; set; }

        public override string ToString()
        {
            // For "Выключено" item translation (sqLite not supported Expression in SELECT)
            if (Id == 1)
            {
                // Same Id 1 rule as the classes above; a row with any other Id shows its Title
                // untranslated.
                return TranslationResource.GetValue(Title);
            }

            return Title;
        }
    }

    /// <summary>
    /// Задержка перехода после редуктора
    /// </summary>
    public class DelayTimesAfterReductor
    {
        [PrimaryKey]
        [AutoIncrement]
        public long Id { get; set; }

        public int Value { get; set; }

        public string Title { get; set; }

        public int SortId { get; set; }

        public bool IsActive { get; set; }

        public override string ToString()
        {
            // For "Выключено" item translation (sqLite not supported Expression in SELECT)
            if (Id == 1)
            {
                // Only Id 1 is translated here as well.
                return TranslationResource.GetValue(Title);
            }

            return Title;
        }
    }

    /// <summary>
    /// Счетчик перекрытия по топливу
    /// </summary>
    public class FuelOverlapCounter
    {
        [PrimaryKey]
        [AutoIncrement]
        public long Id { get; set; }

        public int Value { get; set; }

        public string Title { get; set; }

        public int SortId { get; set; }

        public bool IsActive { get; set; }

        public override string ToString()
        {
            // For "Выключено" item translation (sqLite not supported Expression in SELECT)
            if (Id == 1)
            {
                // Only Id 1 is translated; rows added later keep their stored Title.
                return TranslationResource.GetValue(Title);
            }

            return Title;
        }
    }
    #endregion

    #region mini-map calc.

    /// <summary>
    /// IsEnabled is a second stored flag beside IsActive; no code here reads either one.
    /// </summary>
    public class MMStabilityTimes
    {
        [PrimaryKey]
        [AutoIncrement]
        public long Id { get; set; }

        public int Value { get; set; }

        public string Title { get; set; }

        public int SortId { get; set; }

        public bool IsActive { get; set; }

        public bool IsEnabled { get; set; }

        public override string ToString()
        {
            return Title;
        }
    }

    /// <summary>
    /// Holds only Id, Value and Title, with no SortId or IsActive, so there is no stored order or
    /// active flag for these rows.
    /// </summary>
    public class MMCollectDelayTime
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
    /// Время Накопления , раз(я)
    /// </summary>
    public class MMCollectAvgAcc
    {
        [PrimaryKey]
        [AutoIncrement]
        public long Id { get; set; }

        public int Value { get; set; }

        public string Title { get; set; }

        public override string ToString()
        {
            if (!string.IsNullOrEmpty(Title))
            {
                // Example: Value 5 with a non-empty Title gives "5 " followed by the translated
                // Title; if Title is null or empty, the text is just "5".
                return Value + " " + TranslationResource.GetValue(Title);
            }

            return Value.ToString();
        }

    }

    /// <summary>
    /// EnabledOnMin and EnabledOnMax are two independent stored flags per row, and neither affects
    /// ToString.
    /// </summary>
    public class MMRPM
    {
        [PrimaryKey]
        [AutoIncrement]
        public long Id { get; set; }

        public int Value { get; set; }

        public string Title { get; set; }

        public bool EnabledOnMin { get; set; }

        public bool EnabledOnMax { get; set; }

        public override string ToString()
        {
            return Title;
        }

    }

    #endregion

    #region Adaptivity | Адаптивность

    /// <summary>
    /// Shaped like InjectionTypes, with SortId, IsActive and IsExpert, and every Title translated.
    /// </summary>
    public class MMAdaptivityMethod
    {
        [PrimaryKey]
        [AutoIncrement]
        public long Id { get; set; }

        public int Value { get; set; }

        public string Title { get; set; }

        public int SortId { get; set; }

        public bool IsActive { get; set; }

        public bool IsExpert { get; set; }

        public override string ToString()
        {
            return TranslationResource.GetValue(Title);
        }
    }

    /// <summary>
    /// Every Title is translated, and there is no SortId or IsActive column.
    /// </summary>
    public class MMAdaptationType
    {
        [PrimaryKey]
        [AutoIncrement]
        public long Id { get; set; }
        public int Value { get; set; }

        public string Title { get; set; }

        public override string ToString()
        {
            return TranslationResource.GetValue(Title);
        }

       
    }

    public class MMAdaptivityTolerance
    {
        [PrimaryKey]
        [AutoIncrement]
        public long Id { get; set; }

        public int Value { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// Percentage is a separate column from Value, and ToString shows neither of them, only the
        /// translated Title.
        /// </summary>
        public int Percentage { get; set; }

        public override string ToString()
        {
               return TranslationResource.GetValue(Title);
        }
    }

    public class MMAdaptivityMaxCorrection
    {
        [PrimaryKey]
        [AutoIncrement]
        public long Id { get; set; }

        public int Value { get; set; }

        public string Title { get; set; }
        public override string ToString()
        {
            // For "Выключено" item translation (sqLite not supported Expression in SELECT)
            if (Id == 1)
            {
                // Only Id 1 is translated; the other rows show their Title as stored.
                return TranslationResource.GetValue(Title);
            }

            return Title;
        }
        
    }

    public class MMPointsCollectionTime
    {
        [PrimaryKey]
        [AutoIncrement]
        public long Id { get; set; }

        public int Value { get; set; }

        public string Title { get; set; }

        public override string ToString()
        {
            // For "Выключено" item translation (sqLite not supported Expression in SELECT)
            if (Id == 1)
            {
                // Only Id 1 is translated; the other rows show their Title as stored.
                return TranslationResource.GetValue(Title);
            }

            return Title;
        }
    }
    #endregion

    #region Map and adaptivity time | Время Таблицы Газ | Время Адаптивности

    public class MMGasMapAndAdaptivityTime
    {
        [PrimaryKey]
        [AutoIncrement]
        public long Id { get; set; }

        public int Value { get; set; }

        public string Title { get; set; }

        public override string ToString()
        {
            // For "Выключено" item translation (sqLite not supported Expression in SELECT)
            // or "Больше не обновлять"
            if ((Id == 1) || (Id == 15))
            {
                // Two rows are translated here: Id 15 returns GetValue(Title), while Id 14 returns
                // its Title unchanged.
                return TranslationResource.GetValue(Title);
            }

            return Title;
        }
    }
    
    public class MMPetrolMapAutoLock
    {
        [PrimaryKey]
        [AutoIncrement]
        public long Id { get; set; }

        public int Value { get; set; }

        public string Title { get; set; }

        public override string ToString()
        {
            // Falls back to Value when Title is null or empty, so a row with no Title and Value 30
            // shows "30"; Title.ToString() returns the same string.
            if (!string.IsNullOrEmpty(Title))
            {
                return Title.ToString();
            }

            return Value.ToString();

        }

    }

    public class MMAdaptationTime
    {
        [PrimaryKey]
        [AutoIncrement]
        public long Id { get; set; }

        public int Value { get; set; }

        public string Title { get; set; }

        public override string ToString()
        {
            // For "Больше не обновлять" item translation (sqLite not supported Expression in SELECT)
            if (Id == 15)
            {
                // Only Id 15 is translated here, whereas MMGasMapAndAdaptivityTime also translates
                // Id 1.
                return TranslationResource.GetValue(Title);
            }

            return Title;
        }
    }

    public class MMPetrolMapCollectTime
    {
        [PrimaryKey]
        [AutoIncrement]
        public long Id { get; set; }

        public int Value { get; set; }

        public string Title { get; set; }

        public override string ToString()
        {
            // For "Выключено" item translation (sqLite not supported Expression in SELECT)
            if (Id == 1)
            {
                // Only Id 1 is translated; the other rows show their Title as stored.
                return TranslationResource.GetValue(Title);
            }

            return Title;
        }
    }

    #endregion

    /// <summary>
    /// Pairs a Key and a Title with a colour kept as text in Hex. Color is derived and has no
    /// setter, so changing the colour means writing Hex.
    /// </summary>
    public class OscWidgetsInfo
    {
        [PrimaryKey]
        [AutoIncrement]
        public long Id { get; set; }

        public string Key { get; set; }

        public string Hex { get; set; }

        public Color Color
        {
            get
            {
                // Parsed again on every read through WPF's ColorConverter, so "#FF0000" gives
                // opaque red, and a Hex string that cannot be parsed makes the getter throw.
                return (Color)ColorConverter.ConvertFromString(Hex);
            }
        }

        public string Title { get; set; }

        public int SortId { get; set; }
    }
}
