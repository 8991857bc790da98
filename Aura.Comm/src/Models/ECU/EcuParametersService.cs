/*
 * Loads every EcuParameter row from pdsvarst.db in the application folder once at construction and
 * answers all lookups from that in-memory list, so later database changes are not seen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Aura.Core.Common;
using Aura.Core.Common.Interfaces;
using Aura.Core.Services;
using SQLite;

namespace Aura.Comm.Models.ECU
{
	internal class EcuParametersService : IEcuParameterService
	{
		private readonly List<IEcuParameter> _cacheList;

		public EcuParametersService()
		{
			this._cacheList = new List<IEcuParameter>();
			using (var connection = new SQLiteConnection(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
				"pdsvarst.db")))
			{
				this._cacheList.AddRange(connection.Table<EcuParameter>().ToList());
			}
		}

		public IEnumerator<IEcuParameter> GetEnumerator()
		{
			return this._cacheList.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		/// <summary>
		/// Case-insensitive match on Key that skips empty keys and returns the first hit. A null
		/// key throws ArgumentNullException, and an unknown key throws a plain Exception.
		/// </summary>
		public IEcuParameter this[string key]
		{
			get
			{
				if (key == null) throw new ArgumentNullException("key");

				var parameter = (this._cacheList.FirstOrDefault(
					x => !string.IsNullOrEmpty(x.Key) && x.Key.ToLower() == key.ToLower()));

				if (parameter == null) throw new Exception("Parameter not found: " + key);

				return parameter;
			}
		}

		/// <summary>
		/// Lazy query ordered by Index, evaluated again on each enumeration.
		/// </summary>
		public IEnumerable<IEcuParameter> GetCommandParameters(EcuCommand ecuCommand)
		{
			return this._cacheList.Where(x => x.Command == (byte) ecuCommand).OrderBy(x => x.Index);
		}
	}
}
