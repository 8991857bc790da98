/*
 * Code-behind for the documentation window. It takes a DocumentationViewModel as its DataContext
 * and loads that model's data during construction. F1 and the following function keys select tabs
 * by position, and Escape closes the window. Clicking the STYX or STYXPLUS diagram rectangle opens
 * a language-specific JPEG through the view model's ViewDocumentCommand, falling back to the
 * English file. Hyperlinks open in the default shell handler.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Windows.Shapes;
using Aura.Core.Models;
using Aura.Documentation.ViewModels;

namespace Aura.Documentation.Views
{
    /// <summary>
    ///     Interaction logic for DocumentationView.xaml
    /// </summary>
    public partial class DocumentationView
    {
        private readonly DocumentationViewModel _viewModel;

        public DocumentationView(DocumentationViewModel viewModel)
        {
            InitializeComponent();
            DataContext = _viewModel = viewModel;
            // Loading happens here, before the view is shown. DocumentationModule reuses one view
            // instance, so this runs once per created view.
            if (_viewModel.InitializeCommand.CanExecute(null))
            {
                _viewModel.InitializeCommand.Execute(null);
            }
        }

        private void CloseCommand_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// WPF's Key enum puts F1 at 90, so F1 maps to tab 0 and F2 to tab 1. Keys below F1 give a
        /// negative value and are skipped.
        /// </summary>
        private void DocumentationView_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            //check if key is one of the function keys
            var val = (int) e.Key - 90;
            if (val >= 0 && val < TabControl.Items.Count)
            {
                var alphaTab = TabControl.Items[val] as TabItem;
                if (alphaTab != null)
                {
                    // Hidden tabs are not selected, and the key is left unhandled.
                    if (alphaTab.Visibility != Visibility.Visible)
                    {
                        return;
                    }
                    TabControl.SelectedIndex = val;
                    e.Handled = true;
                }
            }

            if (e.Key == Key.Escape)
            {
                Close();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Focus goes to the first tab item when one exists, otherwise to the TabControl. Any
        /// failure, such as an item that is not an IInputElement, is ignored.
        /// </summary>
        private void DocumentationView_OnLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if(TabControl.Items.Count > 0)
                {
                    Keyboard.Focus((IInputElement)TabControl.Items[0]);
                }
                else
                {
                    Keyboard.Focus(TabControl);
                }
            }
            catch (Exception)
            {
                
            }

        }

        private void Styx_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            string fileName = string.Empty;
            const string styxFileName = "Documentation/STYX_CONNECTION_DIAGRAME_";
            const string styxplusFileName = "Documentation/STYX_PLUS_CONNECTION_DIAGRAME_";
            var currentLanguage = CustomSettings.GetValue<string>("current_language", null);

            //handle styx styxpluses rectangle click
            if (sender is Rectangle)
            {
                var rec = (sender as Rectangle);
                fileName = SetFileName(fileName, styxFileName, styxplusFileName, currentLanguage, rec);

                if (fileName != string.Empty)
                {
                    if (File.Exists(fileName))
                    {
                        _viewModel.ViewDocumentCommand.Execute(fileName);
                    }
                    else //if the current language file not exit then open english file
                    {
                        // The English file is opened without an existence check, so a missing file
                        // ends in the view model's error message.
                        fileName = SetFileName(fileName, styxFileName, styxplusFileName, "EN", rec);
                        if (fileName != string.Empty)
                        {
                            _viewModel.ViewDocumentCommand.Execute(fileName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the incoming fileName unchanged when the rectangle is named neither "STYX" nor
        /// "STYXPLUS". The caller then sees an empty string and opens nothing.
        /// </summary>
        private static string SetFileName(string fileName, string styxFileName, string styxplusFileName, string currentLanguage, Rectangle rec)
        {
            if (rec.Name == "STYX")
            {
                fileName = string.Format("{0}{1}{2}", styxFileName, currentLanguage, ".jpg");
            }
            else if (rec.Name == "STYXPLUS")
            {
                fileName = string.Format("{0}{1}{2}", styxplusFileName, currentLanguage, ".jpg");
            }
            return fileName;
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Opens the absolute URI with the default shell handler. Handled stops the default
            // navigation.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }
    }
}
