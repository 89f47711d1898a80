/*
 * Feeds a list of cast members to a RecyclerView, inflating one episode-person row per item and
 * handing the binding to the view holder.
 */
using System.Collections.Generic;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using MIROVIA.Core.ViewModels.ShowDetails;
using MIROVIA.Domain;

namespace com.lorvavex.mirovia.Services.MessageService.EpisodeDetails
{
    public class EpisodeCastRecyclerAdapter : RecyclerView.Adapter
    {
        public EpisodeCastRecyclerAdapter(List<ShowPeople> data)
        {
            Data = data;
        }

        /// <summary>
        /// The list is kept as passed, so ItemCount follows its current length.
        /// </summary>
        public List<ShowPeople> Data { get; }

        public override int ItemCount => Data.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // This cast holds because OnCreateViewHolder only creates EpisodeCastViewHolder
            // instances.
            var vh = (EpisodeCastViewHolder)holder;
            var item = Data[position];

            vh.Fill(item);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.EpisodePeopleItem, parent, false);

            var vh = new EpisodeCastViewHolder(itemView);
            return vh;
        }
    }
}
