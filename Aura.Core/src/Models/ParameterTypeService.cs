/*
 * Holds the shared helpers of the ParameterTypeService partial class: the Open connection and the
 * Table<T> read that the lookups in the other parts use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SQLite;

namespace Aura.Core.Models
{
    /// <summary>
    /// Read-only lookup lists from pdsvarst.db beside the program, read on each use.
    /// </summary>
    public static partial class ParameterTypeService
    {
        public static IEnumerable<GasInjector> Injectors
        {
            get { return Table<GasInjector>(); }
        }

        /// <summary>
        /// Closes the connection before returning; ToList copies the rows first, so the list stays
        /// usable.
        /// </summary>
        private static List<T> Table<T>() where T : new()
        {
            using (var db = Open())
            {
                return db.Table<T>().ToList();
            }
        }

        private static SQLiteConnection Open()
        {
            return new SQLiteConnection(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "pdsvarst.db"), false);
        }
    }
}
