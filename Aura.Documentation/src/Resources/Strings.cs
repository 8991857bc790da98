/*
 * Exposes this module's UI text as static properties, each passing a fixed key to the inherited _
 * method on every read. Callers that read a value once, such as the button and menu headers built
 * in DocumentationModule.Initialize, keep the text they got at that moment.
 */
using Aura.Core.Models;

namespace Aura.Documentation.Resources
{
    class Strings : TranslationResource
    {
        public static string DocumentationTooltip { get { return _("tooltip.documentation"); } }
        public static string UnableViewDocument { get { return _("text.unableviewdocument"); } }
        public static string Documentation { get { return _("title.documentation"); } }
        public static string Documents { get { return _("title.documents"); } }
        public static string Circuits { get { return _("title.circuits"); } }
        public static string Links { get { return _("title.links"); } }
        public static string Faq { get { return _("title.faq"); } }
        public static string Instructions { get { return _("text.instruction"); } }
        public static string InstallInstruction { get { return _("label.installinstruction"); } }
        public static string InstallInstruction2 { get { return _("label.installinstruction2"); } }
        public static string AuraInstruction { get { return _("label.aurainstruction"); } }
        public static string UserInstruction { get { return _("label.userinstruction"); } }
        public static string HotKeys { get { return _("label.hotkeys"); } }
        /// <summary>
        /// DocumentationModule passes this text to the menu service to find the Window menu, so it
        /// must equal that menu's header.
        /// </summary>
        public static string Window { get { return _("menu.window"); } }
        public static string UpdateFirmware { get { return _("title.uupdatefirmware"); } }
        public static string Settings { get { return _("title.settings"); } }
    }
}
