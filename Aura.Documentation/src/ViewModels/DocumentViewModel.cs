/*
 * Wraps a Document for display in the files list and serves as the base class for links. Each
 * property reads through to the model on every access.
 */
using System;
using Aura.Core.MVVM;
using Aura.Documentation.Models;

namespace Aura.Documentation.ViewModels
{
    public class DocumentViewModel : AuraViewModel
    {
        public Document Model { get; private set; }
        public string Title
        {
            get{ return Model.Title;}
        }
        public string Description
        {
            get { return Model.Description; }
        }
        public string Image
        {
            get { return Model.Image; }
        }
        public string File
        {
            get { return Model.File; }
        }

        public DocumentViewModel(Document model)
        {
            // Rejecting null here lets every getter use Model without a check.
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }
            Model = model;
        }
    }
}
