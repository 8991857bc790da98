/*
 * Builds the choices for the first-loaded-window setting: a None entry with parameter 0 first,
 * then one entry per item of the menu service's Window menu, minus the five tagged items excluded
 * below.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Aura.Core.Extensions;
using Aura.Core.Services;
using AURA.Resources;
using CommonServiceLocator;


namespace AURA.Models
{

    /// <summary>
    /// Found non-application windows/menu items for First Loaded Window option
    /// </summary>
    public class WindowsList
    {
        public List<WindowInfoItem> Windows = new List<WindowInfoItem>();


        public WindowsList()
        {
            var windowMenu = ServiceLocator.Current.GetInstance<IMenuService>().GetMenuItem(Strings.Window);

            Windows.Add(new WindowInfoItem { Title = Strings.None, CommandParameter = 0 });

            foreach (MenuItem mi in windowMenu.Items)
            {
                // Skips the installation, correction, documentation, firmware_update and settings
                // items; every item's Tag must be non-null, or ToString throws and the constructor
                // fails.
                if ((mi.Tag.ToString() != "installation") && (mi.Tag.ToString() != "correction") &&
                    (mi.Tag.ToString() != "documentation") && (mi.Tag.ToString() != "firmware_update") 
                    && (mi.Tag.ToString() != "settings"))
                {
                    var title = mi.Header.ToString().ToUpperCase(true, true);
                    // A parameter of "3" yields 3; a negative or non-numeric one throws rather
                    // than being skipped.
                    var cmdParam = Convert.ToUInt32(mi.CommandParameter);

                    Windows.Add(new WindowInfoItem {Title = title, CommandParameter = (int) cmdParam});
                }
            }
        }
    }

    public class WindowInfoItem
    {
        public string Title;
        public int CommandParameter;
        public WindowInfoItem()
        {
            
        }
        public override string ToString()
        {
            return Title;
        }
    }
}
