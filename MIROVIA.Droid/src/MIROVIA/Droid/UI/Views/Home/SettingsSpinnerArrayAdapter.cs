/*
 * Adapts a list of arbitrary items to a spinner, using a supplied function for each label. The
 * closed view and the dropdown rows are inflated from two layout resources that can be replaced
 * through properties, and dropdown rows may be adjusted by an optional callback. The closed view
 * forwards its clicks to the spinner and hands long presses to a shared listener. Layout
 * properties are only read when a row has to be inflated, so a changed template reaches only rows
 * inflated after the change.
 */
using System;
using System.Collections.Generic;

using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using MIROVIA.Droid.UI.Views.Settings;

namespace MIROVIA.Droid.UI.Views.Home
{
    public class SettingsSpinnerArrayAdapter<T> : ArrayAdapter<T>
    {
        readonly Func<T,string> _labelGetter;
        readonly Action<TextView,T> _textviewCusto;
        private readonly AppCompatSpinner _spinner;
        public int DrowpDownItemTemplate { get; set; }
        public int SelectedItemTemplate { get; set; }
        /// <summary>
        /// One listener instance is shared by every closed view this adapter inflates.
        /// </summary>
        readonly DisableLongTouchListener _disableLongTouchListener = new DisableLongTouchListener();
        public SettingsSpinnerArrayAdapter (Context context, IList<T> objects, Func<T, string> labelGetter,
                                            AppCompatSpinner spinner, Action<TextView, T> textviewCusto = null) : base(context, 0, objects)
        {
            _labelGetter = labelGetter;
            _textviewCusto = textviewCusto;
            _spinner = spinner;
            DrowpDownItemTemplate = Resource.Layout.spinneritem_dropdown;
            SelectedItemTemplate = Resource.Layout.spinneritem_main;
        }

        public override View GetDropDownView(int position, View convertView, ViewGroup parent)
        {
            // The cast assumes the dropdown layout's root is a TextView; a recycled row arrives
            // already cast-compatible.
            var tv = (TextView)convertView;
            T model = GetItem(position);

            if(tv is null)
            {
                tv = (TextView)LayoutInflater.From(Context)
                                             .Inflate(DrowpDownItemTemplate, parent, false);
                tv.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(Context, Resource.Color.mixed_on_surface)));
                tv.SetPadding(tv.PaddingBottom, tv.PaddingTop, tv.PaddingRight, tv.PaddingBottom);
            }

            // The callback runs on every bind, including recycled rows, and before the label is
            // written, so it cannot change the text.
            _textviewCusto?.Invoke(tv, model);


            tv.Text = _labelGetter(model);

            return tv;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            T model = GetItem(position);
            if (convertView is null)
            {
                convertView = LayoutInflater.From(Context)
                                               .Inflate(SelectedItemTemplate, parent, false);
                // Listener and click handler are attached only when a view is inflated, so
                // recycled views keep them without subscribing twice.
                convertView.SetOnLongClickListener(_disableLongTouchListener);
                convertView.LongClickable = true;
                convertView.Clickable = true;
                convertView.Click += OnClick;
            }

            ((TextView)convertView).Text = _labelGetter(model);
            return convertView;
        }

        private void OnClick(object sender, EventArgs e)
        {
            // Clicking the closed view reopens the spinner's popup; with no spinner it does
            // nothing.
            _spinner?.PerformClick();
        }
    }
}
