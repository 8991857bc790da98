/*
 * Exposes translated UI text as static read-only properties, each passing a fixed key to the
 * inherited _ lookup on every read rather than storing a result here. Keys use the prefixes
 * title., label., text., menu. and tooltip., and a property's name does not always match its key
 * or its prefix, so search by key when editing translations.
 */
using System;
using Aura.Core.Models;

namespace AURA.Resources
{
    public class Strings : TranslationResource
    {
        public static string ReportSettings { get { return _("title.reportsettings"); } }
        public static string GeneralSettings { get { return _("title.generalsettings"); } }
        public static string CommunicationSettings { get { return _("title.communicationsettings"); } }
        public static string Gauges { get { return _("title.gauges"); } }

        public static string Language { get { return _("label.language"); } }
        public static string DefaultPort { get { return _("label.defaultport"); } }

        public static string UpdateServer { get { return _("label.updateserver"); } }
        public static string Lambdasensor { get { return _("label.lambdasensor"); } }
        public static string Version { get { return _("label.version"); } }

        public static string Author { get { return _("label.author"); } }
        public static string Companyname { get { return _("label.companyname"); } }
        public static string Companyaddress { get { return _("label.companyaddress"); } }
        public static string Companyphone { get { return _("label.companyphone"); } }
        public static string Companyemail { get { return _("label.companyemail"); } }
        public static string Companylogo { get { return _("label.companylogo"); } }

        public static string DefaultBaudRate { get { return _("label.defaultbaudrate"); } }

        public static string CloseConfirm { get { return _("text.closeconfirm"); } }
        public static string SettingsSaving { get { return _("text.settingssaving"); } }
        public static string LanguageStartupChange { get { return _("text.languagestartupchange"); } }
        /// <summary>
        /// The key wording differs from the property names here: CheckingForUpdates reads
        /// text.checkingupdates and NoUpdatesFound reads text.updatesnotfound.
        /// </summary>
        public static string CheckingForUpdates { get { return _("text.checkingupdates"); } }
        public static string NoUpdatesFound { get { return _("text.updatesnotfound"); } }

        #region Menu

        /// <summary>
        /// Menu captions, all under the menu. prefix; Window further down also reads a menu. key
        /// even though it lies outside this region.
        /// </summary>
        public static string FileMenu { get { return _("menu.file"); } }
        public static string LoadConfigMenu { get { return _("menu.loadconfig"); } }
        public static string SaveConfigMenu { get { return _("menu.saveconfig"); } }
        public static string ExitMenu { get { return _("menu.exit"); } }
        public static string ConnectionMenu { get { return _("menu.connection"); } }
        public static string ConnectMenu { get { return _("menu.connect"); } }
        public static string DisconnectMenu { get { return _("menu.disconnect"); } }
        public static string ToolsMenu { get { return _("menu.tools"); } }
        public static string FirmwareupdateMenu { get { return _("menu.firmwareupdate"); } }
        public static string HelpMenu { get { return _("menu.help"); } }
        public static string OnlinedocsMenu { get { return _("menu.onlinedocs"); } }
        public static string UpdatesMenu { get { return _("menu.updates"); } }
        public static string AboutMenu { get { return _("menu.about"); } }
        /// <summary>
        /// CloseMenu and BackMenu are menu texts; the separate Close and Back properties below read
        /// tooltip keys instead.
        /// </summary>
        public static string CloseMenu { get { return _("menu.close"); } }
        public static string BackMenu { get { return _("menu.back"); } }

        #endregion

        public static string ApplicationIsRunning { get { return _("text.appisrunning"); } }

        public static string Installation { get { return _("title.installation"); } }
        public static string Browse { get { return _("title.browse"); } }
        public static string Firstname { get { return _("label.firstname"); } }
        public static string Lastname { get { return _("label.lastname"); } }
        public static string InstallerPhoto { get { return _("label.installerphoto"); } }
        public static string Installer { get { return _("label.installer"); } }
        public static string Installers { get { return _("label.installers"); } }

        public static string CreateNew { get { return _("label.createnew"); } }
        public static string Edit { get { return _("label.edit"); } }
        public static string Delete { get { return _("label.delete"); } }
        public static string SaveLabel { get { return _("label.save"); } }
        /// <summary>
        /// CancelLabel reads a text. key while SaveLabel reads a label. key; Save and Cancel
        /// further down read title. keys, so each pair can translate differently.
        /// </summary>
        public static string CancelLabel { get { return _("text.cancel"); } }

        /// <summary>
        /// Message that NameValidator returns when a name is empty.
        /// </summary>
        public static string NameCannotBeEmpty { get { return _("text.namecannotbeempty"); } }

        public static string BackMenuToolTip { get { return _("tooltip.menuback"); } }
        /// <summary>
        /// ShowOnLoadedWindow reads label.firstloadedwindow, the caption for the setting whose
        /// choices WindowsList builds.
        /// </summary>
        public static string ShowOnLoadedWindow { get { return _("label.firstloadedwindow"); } }
        /// <summary>
        /// WindowsList passes this text to the menu service's GetMenuItem to find the menu whose
        /// items it lists, so this translation is what that lookup receives.
        /// </summary>
        public static string Window {  get { return _("menu.window"); } }
        /// <summary>
        /// Title of the first WindowsList entry, which carries command parameter 0.
        /// </summary>
        public static string None { get { return _("label.none"); } }

        public static string ExpertModeTooltip { get { return _("tooltip.expertmode"); } }
        public static string SettingsTooltip { get { return _("tooltip.settings"); } }
        /// <summary>
        /// These are named without the Tooltip suffix that neighbouring properties use, yet Close
        /// and Back both read tooltip. keys.
        /// </summary>
        public static string Close { get { return _("tooltip.close"); } }
        public static string Back { get { return _("tooltip.back"); } }
        public static string GaugesTooltip { get { return _("tooltip.gauges"); } }

        public static string App { get { return _("title.app"); } }
        public static string Settings { get { return _("title.settings"); } }
        public static string Updates { get { return _("title.updates"); } }
        public static string ExpertMode { get { return _("title.expertmode"); } }
        public static string Save { get { return _("title.save"); } }
        public static string Cancel { get { return _("title.cancel"); } }
        public static string Information { get { return _("title.information"); } }
        public static string Action { get { return _("title.action"); } }

        public static string SaveWithEnter { get { return _("label.savewithenter"); } }

        public static string AutoWriteTooltip { get { return _("tooltip.autowrite"); } }
    }
}
