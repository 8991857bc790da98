using System;
using Aura.Comm.Resources;
using Aura.Core.Events;
using Aura.Core.Services;
using CommonServiceLocator;
using Microsoft.Practices.Prism.Events;

namespace Aura.Comm
{
	/// <summary>
	/// Tells the user when the unit's firmware and this program do not fit together. Called from
	/// the polling threads while replies are parsed, so it never throws, and each note is shown
	/// once until the unit is disconnected.
	/// </summary>
	public static class InvalidFirmwareNotification
	{
		private static bool _isAuraNoteShown;
		private static bool _isStyxNoteShown;
		private static bool _isBootloaderNoteShown;

		public static void Initialize()
		{
			ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<EcuDisconnecedEvent>().Subscribe(x =>
			{
				_isAuraNoteShown = false;
				_isStyxNoteShown = false;
				_isBootloaderNoteShown = false;
			}, true);
		}

		/// <summary>
		/// The unit sends more than this program knows: the program needs an update.
		/// </summary>
		public static void UpgradeAura()
		{
			Show(ref _isAuraNoteShown, Strings.InvalidAuraVersion, Strings.Information);
		}

		/// <summary>
		/// The unit sends less than this program expects: its firmware needs an update.
		/// </summary>
		public static void UpgradeStyx()
		{
			Show(ref _isStyxNoteShown, Strings.InvalidCurrentFirmware, Strings.RecommendedUpdateFirmWare);
		}

		public static void BadBootloader()
		{
			Show(ref _isBootloaderNoteShown, Strings.BadBootloaderFW, Strings.Information);
		}

		private static void Show(ref bool isShown, string message, string title)
		{
			if (isShown)
				return;

			isShown = true;
			try
			{
				ServiceLocator.Current.GetInstance<INotificationService>().ShowMessage(message, title);
			}
			catch (Exception)
			{
				// A note that cannot be shown must not break the reading of the unit.
			}
		}
	}
}
