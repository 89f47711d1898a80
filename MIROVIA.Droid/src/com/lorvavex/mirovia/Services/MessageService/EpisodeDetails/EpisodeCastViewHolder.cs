/*
 * Displays one cast row: the actor's name in bold followed by the character name, plus a profile
 * picture loaded with Picasso. Tapping the row sends the bound person to the shared message
 * service so their details are displayed. Fill stores the item that the click handler reads, so
 * tapping a row before any Fill does nothing.
 */
using System;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using com.lorvavex.mirovia.Helpers;
using Square.Picasso;
using MIROVIA.Core.ViewModels.ShowDetails;
using MIROVIA.Domain;
using MIROVIA.Helpers.IOC;

namespace com.lorvavex.mirovia.Services.MessageService.EpisodeDetails
{
    public class EpisodeCastViewHolder : RecyclerView.ViewHolder
    {
        public EpisodeCastViewHolder(View itemView) : base(itemView)
        {
            Image = itemView.FindViewById<ImageView>(Resource.Id.imgPeopleEpisodeDetailsImage);
            RealName = itemView.FindViewById<TextView>(Resource.Id.txtPeopleEpisodeDetailsRealName);
            itemView.Clickable = true;
            // The handler is attached once per holder and reads Item at click time, so it acts on
            // whichever person the holder was most recently filled with.
            itemView.Click += (_, __) => OnClicked();
        }

        private void OnClicked()
        {
            if (Item is { } people)
            {
                CastToDisplay castToDisplay = new(people);
                ServiceLocatorMirovia.MessageService.DisplayPersonDetails(castToDisplay);
            }
        }

        public ImageView Image { get; }
        public TextView RealName { get; }

        public ShowPeople Item { get; private set; }

        internal void Fill(ShowPeople people)
        {
            Item = people;

            // This plain text is overwritten by the formatted HTML text two lines below.
            RealName.Text = people.RealName + " : " + people.CharacterName;

            var htmlString = $"<strong> {people.RealName}</strong> : {people.CharacterName}";
            // API 24 and later take the overload with flags, and ModeLegacy matches the result of
            // the older single-argument call.
            ISpanned fromHtml = OperatingSystem.IsAndroidVersionAtLeast(24) ? Html.FromHtml(htmlString, FromHtmlOptions.ModeLegacy) : Html.FromHtml(htmlString);
            RealName.TextFormatted = fromHtml;

            if (!string.IsNullOrEmpty(people.ImageProfile))
            {
                Picasso.Get()
                       .Load(people.ImageProfile)
                        .Priority(Picasso.Priority.High)
                        .Placeholder(Resource.Drawable.help)
                        .Fit()
                        .Transform(new RoundedRectangleTransformation(4))
                        .Into(Image);
            }
            else
            {
                // Without a profile URL the placeholder drawable is loaded directly, so a recycled
                // row does not keep the previous person's picture.
                Picasso.Get()
                       .Load(Resource.Drawable.help)
                        .Into(Image);
            }
        }
    }
}
