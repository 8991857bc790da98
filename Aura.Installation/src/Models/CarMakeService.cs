/*
 * Loads every Car row once, in the static constructor, from the SQLite file "pdsvarst.db" in the
 * application's base directory, and answers all later queries from that in-memory list. The
 * lookups narrow step by step: GetMakes lists distinct makes, GetModels lists distinct models for
 * one make, and GetModifications returns the full Car rows for a make and model pair.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Aura.Core.Models;
using SQLite;

// ReSharper disable once CheckNamespace

namespace Aura.Installation.Models
{
    static class CarMakeService
    {
        private static IEnumerable<Car> Cars { get; }

        static CarMakeService()
        {
            try
            {
                using (var connection = new SQLiteConnection(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "pdsvarst.db"), false))
                {
                    Cars = connection.Table<Car>().ToList();
                }
            }
            catch (Exception e)
            {
            }
        }

        public static IEnumerable<string> GetMakes()
        {
            return Cars.Select(x => x.Make).Distinct();
        }

        public static IEnumerable<string> GetModels(string make)
        {
            if (make == null) throw new ArgumentNullException(nameof(make));
            // Matching uses exact, case-sensitive string equality, so the make must be passed
            // exactly as stored.
            return Cars.Where(x => x.Make == make).ToList().Select(x => x.Model).Distinct();
        }

        public static IEnumerable<Car> GetModifications(string make, string makeModel)
        {
            if (make == null) throw new ArgumentNullException(nameof(make));
            if (makeModel == null) throw new ArgumentNullException(nameof(makeModel));
            // Returns whole Car rows rather than names, so callers get every field of each
            // matching variant.
            return Cars.Where(x => x.Make == make && x.Model == makeModel).ToList();
        }
    }
}
