/*
 * Supplies the captions of the application's menus as static read-only string properties. Each
 * getter hands one fixed key to the inherited `_` method and returns whatever that call yields.
 * Nothing is cached, so every read repeats the call. The class keeps no state of its own and needs
 * no call order.
 */
using Aura.Core.Models;

namespace Aura.Comm.Resources
{
    class Menus : TranslationResource
    {
        public static string Connection {
            get {
                // Every key here is a literal dotted string. The key, not the property name,
                // decides which entry is read, so renaming a property leaves its text unchanged.
                return _("menu.connection");
            }
        }

        // ReSharper disable once InconsistentNaming
        public static string Connect {
            get {
                return _("menu.connect");
            }
        }

        public static string Disconnect {
            get {
                // The string is matched exactly as written, so any edit to its spelling points
                // Disconnect at a different entry.
                return _("menu.diconnect");
            }
        }

        /// <summary>
        /// Callers use the name FirmawareUpdate as it stands. The key menu.firmwareupdate is
        /// spelled independently of that name.
        /// </summary>
        public static string FirmawareUpdate {
            get {
                return _("menu.firmwareupdate");
            }
        }

        // ReSharper disable once InconsistentNaming
        public static string Tools {
            get {
                return _("menu.tools");
            }
        }

        public static string OpenContainingFolder {
            get {
                return _("menu.opencontainingfolder");
            }
        }

        public static string Communication {
            get {
                return _("menu.communication");
            }
        }

        public static string LoadDefaultConfig {
            get {
                return _("menu.loaddefaultconfig");
            }
        }

        // ReSharper disable once InconsistentNaming
        public static string File {
            get {
                return _("menu.file");
            }
        }

        public static string RestartDevice {
            get {
                return _("menu.restartdevice");
            }
        }

        public static string EditModeMenu {
            get {
                return _("menu.editmode");
            }
        }

        public static string ChangeMethodMenu {
            get {
                // This key is under the label. group rather than menu., so editing the menu.*
                // entries does not change the text this property returns.
                return _("label.changemethod");
            }
        }

        public static string Theme {
            get {
                return _("menu.theme");
            }
        }

        public static string LightTheme {
            get {
                return _("menu.lighttheme");
            }
        }

        public static string DarkTheme {
            get {
                return _("menu.darktheme");
            }
        }
    }
}
