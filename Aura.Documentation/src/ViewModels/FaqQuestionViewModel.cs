/*
 * Presents a FAQ Document (Type 3) as a question and answer, taken from Title and Description.
 */
using System;
using Aura.Core.MVVM;
using Aura.Documentation.Models;

namespace Aura.Documentation.ViewModels
{
    public class FaqQuestionViewModel : AuraViewModel
    {
        private Document Model { get; set; }

        public FaqQuestionViewModel(Document model)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }
            Model = model;
        }
        /// <summary>
        /// Number and Order both return Model.Order, so the displayed number is the sort key.
        /// </summary>
        public int Number
        {
            get
            {
                return Model.Order;
            }
        }
        public int Order
        {
            get
            {
                return Model.Order;
            }
        }
        public string Question
        {
            get
            {
                return Model.Title;
            }
        }
        public string Answer
        {
            get
            {
                return Model.Description;
            }
        }
    }
}
