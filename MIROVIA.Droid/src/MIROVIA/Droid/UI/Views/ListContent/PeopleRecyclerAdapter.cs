/*
 * Shows a person's page as one list. Position 0 is a profile header filled from PeopleViewModel.
 * It is followed by a flat copy of AllCredits, in which each group's key becomes a header row and
 * each credit becomes a row. Reload rebuilds Data from the view model and must run before any
 * credits appear; until then only the profile header is counted. GetItemViewType and
 * OnBindViewHolder both shift the position down by one to index Data. Tapping a credit row opens a
 * movie or show page by TMDb id.
 */
using System;
using System.Collections.Generic;
using AndroidX.RecyclerView.Widget;

using Android.Views;
using Android.Widget;

using Square.Picasso;
using com.lorvavex.mirovia.Helpers;
using MIROVIA.Common;
using MIROVIA.Core.ViewModels.People;
using MIROVIA.Droid.UI.Infra;
using MIROVIA.Helpers.IOC;
using MIROVIA.i18n;

namespace MIROVIA.Droid.UI.Views.ListContent
{
    class PeopleRecyclerAdapter : RecyclerView.Adapter
    {
        private readonly PeopleViewModel _viewModel;

        /// <summary>
        /// Each entry holds either a group key in Item1 with a null Item2, or a null Item1 with a
        /// credit in Item2.
        /// </summary>
        internal List<Tuple<string, CreditToDisplay>> Data { get; private set; }

        public PeopleRecyclerAdapter(PeopleViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        public void Reload()
        {
            // A new list each time, so earlier groups are dropped rather than appended to.
            Data = new List<Tuple<string, CreditToDisplay>>();
            if (_viewModel?.AllCredits != null)
            {
                foreach (var list in _viewModel.AllCredits)
                {
                    Data.Add(new Tuple<string, CreditToDisplay>(list.Key, null));
                    foreach (var item in list)
                    {
                        Data.Add(new Tuple<string, CreditToDisplay>(null, item));
                    }
                }
            }

            NotifyDataSetChanged();
        }

        /// <summary>
        /// The extra one is the profile header at position 0, counted even when Data is null.
        /// </summary>
        public override int ItemCount => 1 + (Data?.Count ?? 0);
        public override int GetItemViewType(int position)
        {
            if (position <= 0)
            {
                // 3 marks the profile header, 0 a group header and 1 a credit. Example: position 1
                // reads Data[0], which Reload always fills with a group key, so it gives 0.
                return 3;
            }

            position--;

            return Data[position].Item1 == null ? 1 : 0;
        }
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var itemHolder = (PeopleViewHolder)holder;

            if (position <= 0)
            {
                // The profile header is filled from the view model, not from Data.
                itemHolder.Fill(this._viewModel);
                return;
            }
            position--;

            var item = this.Data[position];
            itemHolder.Fill(item);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == 0)
            {
                var itemLayout = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.people_item_filmography_header, parent, false);
                return new PeopleViewHolder(itemLayout, true);
            }

            if (viewType == 1)
            {
                var itemLayout = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.people_item_filmography_row, parent, false);
                var holder = new PeopleViewHolder(itemLayout);

                itemLayout.Clickable = true;
                itemLayout.Click += (_, __) => holder.ItemClicked();
                return holder;
            }

            {
                // Every other type, here only 3, inflates the profile layout as a supra header.
                var itemLayout = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.people_item_header, parent, false);
                var holder = new PeopleViewHolder(itemLayout, false, true, false);

                itemLayout.Clickable = true;
                itemLayout.Click += (_, __) => holder.ItemClicked();
                return holder;
            }
        }

        public class PeopleViewHolder : RecyclerView.ViewHolder
        {
            public ImageView Image { get; }

            public View Loader { get; }

            public TextView MainText { get; }

            public TextView Placeholder { get; set; }

            public bool IsHeader { get; }

            public bool IsSupraHeader { get; }
            public bool IsAd { get; }

            public CreditToDisplay Item { get; set; }
            public TextView Age { get; }
            public TextView Name { get; }
            public TextView BirthPlace { get; private set; }
            public TextView Bio { get; }

            public PeopleViewHolder(View view, bool isHeader = false, bool isSupraHeader = false, bool isAd = false) : base(view)
            {
                // The flags pick which views are looked up: profile fields for a supra header,
                // only MainText for a group header, nothing for an ad, and title, placeholder and
                // image for a credit row.
                IsHeader = isHeader;
                IsSupraHeader = isSupraHeader;
                IsAd = isAd;


                if (isSupraHeader)
                {
                    Age = view.FindViewById<TextView>(Resource.Id.people_age);
                    Name = view.FindViewById<TextView>(Resource.Id.people_name);
                    BirthPlace = view.FindViewById<TextView>(Resource.Id.people_birth_place);
                    Bio = view.FindViewById<TextView>(Resource.Id.people_bio);
                    Image = view.FindViewById<ImageView>(Resource.Id.people_picture);
                    Loader = view.FindViewById<View>(Resource.Id.loader);

                    return;
                }

                if (isHeader)
                {
                    MainText = view.FindViewById<TextView>(Resource.Id.tv_season);

                    return;
                }

                if (isAd)
                {
                    return;
                }

                MainText = view.FindViewById<TextView>(Resource.Id.people_credit_title);
                Placeholder = view.FindViewById<TextView>(Resource.Id.show_placeholer);
                Image = view.FindViewById<ImageView>(Resource.Id.show_image);
            }

            internal void Fill(Tuple<string, CreditToDisplay> item)
            {
                // A null key means a credit row; otherwise the key is the group header's title.
                if (item.Item1 == null)
                {
                    Fill(item.Item2);
                }
                else
                {
                    Fill(item.Item1);
                }
            }

            internal void Fill(PeopleViewModel vm)
            {
                var fullInfo = vm.FullInfo;

                // Nothing is filled until FullInfo is available.
                if (fullInfo is null)
                {
                    return;
                }

                // The loader stays visible while AllCredits is still null.
                Loader.Visibility = vm.AllCredits == null ? ViewStates.Visible : ViewStates.Gone;

                Bio.Text = string.IsNullOrEmpty(fullInfo.biography) ? Translations.People_Code_EmptyBiography : fullInfo.biography;
                // Example: an age text of 42 shows " - 42"; an empty value leaves Age blank.
                Age.Text = (string.IsNullOrEmpty(vm.AgeToDisplayWithoutPlaceOfBirth) ? string.Empty : " - ") + vm.AgeToDisplayWithoutPlaceOfBirth;
                Name.Text = fullInfo.name;
                BirthPlace.Text = fullInfo.place_of_birth;

                // Without a profile URL the image view is hidden and no load starts.
                if (string.IsNullOrEmpty(fullInfo.ProfileUrl))
                {
                    Image.Visibility = ViewStates.Gone;
                    return;
                }

                Picasso.Get().Load(fullInfo.ProfileUrl).Placeholder(Resource.Drawable.hb_filmography).Into(Image);
            }

            void Fill(string header)
            {
                MainText.Text = header;
            }

            void Fill(CreditToDisplay credit)
            {
                Item = credit;
                string overview = string.Empty;
                // Episode and character lines each end with a newline. When both are set, MainText
                // shows both lines and Placeholder shows them followed by NameToDisplay.
                if (credit.DisplayEpisodeNumber)
                {
                    overview += credit.EpisodeNumberLabel + System.Environment.NewLine;
                }

                if (credit.DisplayCharacterName)
                {
                    overview += credit.CharacterNameLabel + System.Environment.NewLine;
                }

                // With neither line, a show credit shows its NameToDisplay in both views, and any
                // other credit leaves both empty.
                if (string.IsNullOrEmpty(overview))
                {
                    if (credit.Person.IsShow)
                    {
                        overview = credit.Person.NameToDisplay;
                    }
                    this.MainText.Text = overview;
                    Placeholder.Text = overview;
                }
                else
                {
                    this.MainText.Text = overview;
                    Placeholder.Text = overview + credit.Person.NameToDisplay;
                }

                try
                {
                    if (!string.IsNullOrEmpty(credit.Person.PosterUrl))
                    {
                        Picasso.Get().Load(credit.Person.PosterUrl).Fit().Into(Image);
                    }
                    else
                    {
                        // Cancels any pending load and clears the recycled image, so the previous
                        // poster does not stay on screen.
                        Picasso.Get().CancelRequest(Image);
                        Image.SetImageResource(0);
                    }
                }
                catch (Exception ex)
                {
                    // An image-loading failure is reported and does not stop the bind.
                    ErrorManagementService.RecordExceptionForAnalytic(ex, nameof(PeopleRecyclerAdapter), "OnBindViewHolder - Image loading");
                }
            }

            public void ItemClicked()
            {
                var item = this.Item;
                if (item is null)
                {
                    return;
                }

                try
                {
                    var tmdbShowId = item.Person.ShowTmdbId.ToString();
                    // IsMovie selects the movie page; any other credit opens a show page with its
                    // ReleaseYear.
                    if (item.Person.IsMovie)
                    {
                        ServiceLocatorMirovia.NavigationService.NavigateToMoviePageUsingTmdbId(tmdbShowId, item.Person.NameToDisplay, overview: string.Empty, null);
                    }
                    else
                    {
                        ServiceLocatorMirovia.NavigationService.NavigateToShowPageUsingTmdbId(tmdbShowId, item.Person.NameToDisplay, displayShowInfo: true, item.Person.ReleaseYear);
                    }
                }
                catch (Exception e)
                {
                    ErrorManagementService.RecordExceptionForAnalytic(e, nameof(PeopleRecyclerAdapter), nameof(ItemClicked));
                }
            }
        }
    }
}
