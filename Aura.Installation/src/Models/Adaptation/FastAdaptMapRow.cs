/*
 * Groups ECU parameters into one fast adaptation map row, wrapping each of the first sixteen in a
 * FastAdaptMapItem exposed as Col1–Col16 for column bindings. The items hold the same parameter
 * objects as Model. Changes made through a parameter therefore show in both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Aura.Core.Common.Interfaces;
using Aura.Core.MVVM;

namespace Aura.Installation.Models.Adaptation
{
    public class FastAdaptMapRow : BaseViewModel
    {
        /// <summary>
        /// Needs at least sixteen parameters. A shorter array makes the list indexer throw
        /// ArgumentOutOfRangeException partway through. Parameters past the sixteenth stay in Model
        /// but get no column.
        /// </summary>
        public FastAdaptMapRow(IEcuParameter[] model)
        {
            if (model == null) throw new ArgumentNullException(nameof(model));
            Model = model.ToList();
            Col1 = new FastAdaptMapItem(Model[0]);
            Col2 = new FastAdaptMapItem(Model[1]);
            Col3 = new FastAdaptMapItem(Model[2]);
            Col4 = new FastAdaptMapItem(Model[3]);
            Col5 = new FastAdaptMapItem(Model[4]);
            Col6 = new FastAdaptMapItem(Model[5]);
            Col7 = new FastAdaptMapItem(Model[6]);
            Col8 = new FastAdaptMapItem(Model[7]);
            Col9 = new FastAdaptMapItem(Model[8]);
            Col10 = new FastAdaptMapItem(Model[9]);
            Col11 = new FastAdaptMapItem(Model[10]);
            Col12 = new FastAdaptMapItem(Model[11]);
            Col13 = new FastAdaptMapItem(Model[12]);
            Col14 = new FastAdaptMapItem(Model[13]);
            Col15 = new FastAdaptMapItem(Model[14]);
            Col16 = new FastAdaptMapItem(Model[15]);
        }

        public IList<IEcuParameter> Model { get; }
        /// <summary>
        /// This value is not copied to the Col items. Each item's own AdaptType decides whether its
        /// ValueDivided rounds down.
        /// </summary>
        public AdaptType AdaptType { get; set; }
        /// <summary>
        /// The Col properties are settable, so a column can be replaced by an item wrapping a
        /// parameter other than the one at that index in Model. These auto-properties raise no
        /// change notification.
        /// </summary>
        public FastAdaptMapItem Col1 { get; set; }
        public FastAdaptMapItem Col2 { get; set; }
        public FastAdaptMapItem Col3 { get; set; }
        public FastAdaptMapItem Col4 { get; set; }
        public FastAdaptMapItem Col5 { get; set; }
        public FastAdaptMapItem Col6 { get; set; }
        public FastAdaptMapItem Col7 { get; set; }
        public FastAdaptMapItem Col8 { get; set; }
        public FastAdaptMapItem Col9 { get; set; }
        public FastAdaptMapItem Col10 { get; set; }
        public FastAdaptMapItem Col11 { get; set; }
        public FastAdaptMapItem Col12 { get; set; }
        public FastAdaptMapItem Col13 { get; set; }
        public FastAdaptMapItem Col14 { get; set; }
        public FastAdaptMapItem Col15 { get; set; }
        public FastAdaptMapItem Col16 { get; set; }
    }
}
