/*
 * Backs the documentation screen. InitializeCommand loads documents from DocumentationService and
 * sorts them by Type into three observable collections: files, links and FAQ entries, each ordered
 * by Order. ViewDocumentCommand opens a file or URI with the shell's default handler. The
 * collections are created once in the constructor and exposed through getters, so bindings always
 * see the same instances. Errors in either command are logged, and a failed open also shows a
 * message.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Aura.Core.MVVM;
using Aura.Documentation.Models;

namespace Aura.Documentation.ViewModels
{
    public class DocumentationViewModel : AuraViewModel
    {
        public ICommand ViewDocumentCommand { get; private set; }
        public ICommand ViewLinkCommand { get; private set; }
        public ICommand InitializeCommand { get; private set; }

        private readonly ObservableCollection<DocumentViewModel> _documentViewModelCollection;
        private readonly ObservableCollection<FaqQuestionViewModel> _faqViewModelCollection;
        private readonly ObservableCollection<LinkViewModel> _linkViewModelCollection;

        public DocumentationViewModel()
        {
            _documentViewModelCollection = new ObservableCollection<DocumentViewModel>();
            _faqViewModelCollection = new ObservableCollection<FaqQuestionViewModel>();
            _linkViewModelCollection = new ObservableCollection<LinkViewModel>();
            InitializeCommand = new DelegateCommand(InitializeCommandExecute, InitializeCommandCanExecute);
            ViewDocumentCommand = new DelegateCommand(ViewDocumentCommandExecute,ViewDocumentCommandCanExecute);
            
        }

        private bool InitializeCommandCanExecute(object o)
        {
            return true;
        }

        /// <summary>
        /// The collections are not cleared first, so each run appends another copy of every row.
        /// </summary>
        private void InitializeCommandExecute(object o)
        {
            try
            {
                // The result is a materialized list, so the three filters below reuse it without
                // reopening the database. Rows whose Type is not 1, 2 or 3 are ignored.
                var documents = DocumentationService.GetDocuments();

                // files
                foreach (var doc in documents.Where(x => x.Type == 1).OrderBy(x=>x.Order))
                {
                    _documentViewModelCollection.Add(new DocumentViewModel(doc));
                }

                // links
                foreach (var doc in documents.Where(x => x.Type == 2).OrderBy(x => x.Order))
                {
                    _linkViewModelCollection.Add(new LinkViewModel(doc));
                }

                // faq
                foreach (var doc in documents.Where(x => x.Type == 3).OrderBy(x => x.Order))
                {
                    _faqViewModelCollection.Add(new FaqQuestionViewModel(doc));
                }
            }
            catch (Exception ex)
            {
                LogService.WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Only affects callers that check CanExecute. DocumentationView calls Execute directly
        /// with a string path.
        /// </summary>
        private bool ViewDocumentCommandCanExecute(object arg)
        {
            return (arg is DocumentViewModel);
        }


        private void ViewDocumentCommandExecute(object arg)
        {
            try
            {
                var document = arg as DocumentViewModel;
                // A DocumentViewModel supplies its File; any other argument is converted with
                // ToString. A null argument throws here and ends in the catch, which shows the
                // message.
                var path = document != null ? document.File : arg.ToString();

                if (!string.IsNullOrEmpty(path))
                {
                    // A relative path such as "Documentation/x.jpg" is made absolute against the
                    // current directory. Absolute URIs, such as web links, pass through unchanged.
                    if (Uri.IsWellFormedUriString(path, UriKind.Relative))
                    {
                        path = Path.GetFullPath(path);
                    }
                    Process.Start(path);
                }
            }
            catch (Exception ex)
            {
                LogService.WriteErrorLog(ex);
               NotificationService.ShowMessage(Resources.Strings.UnableViewDocument,null); 
            }
        }

        public ObservableCollection<LinkViewModel> Links
        {
            get { return _linkViewModelCollection; }
        }

        public ObservableCollection<FaqQuestionViewModel> Questions
        {
            get { return _faqViewModelCollection; }
        }

        public ObservableCollection<DocumentViewModel> Documents
        {
            get { return _documentViewModelCollection; }
        }
    }
}
