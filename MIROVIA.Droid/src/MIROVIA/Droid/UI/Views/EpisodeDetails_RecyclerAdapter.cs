/*
 * Feeds an episode details list: a header at position 0, one row per entry of a comments data
 * source, then a footer. Entries flagged as ads use the ad layout and the others the comment
 * layout. Ad, comment and footer rows all use ShowDetailsCommentsViewHolder; the header uses
 * EpisodeDetailsViewHolder with the watched date. The adapter listens for IsLoading changes on the
 * data source and reports the rows added or removed since the count it last gave the RecyclerView.
 */
using Android.Views;
using AndroidX.RecyclerView.Widget;
using MIROVIA.Core.ViewModels.ShowDetails;
using MIROVIA.Droid.UI.Views.ShowDetails;

namespace MIROVIA.Droid.UI.Views;

public class EpisodeDetails_RecyclerAdapter : RecyclerView.Adapter
{
    private const int ViewTypeTopHeader = 0;
    private const int ViewTypeComment = 1;
    private const int ViewTypeAd = 2;
    private const int ViewTypeFooter = 3;

    private readonly EpisodeWithShowInfo _episodeWithShowInfo;
    private readonly DateTime? _watchedAt;
    private readonly EpisodeCommentsDatasource _comments;
    /// <summary>
    /// The comment count the RecyclerView was last told about; the difference from _comments.Count
    /// decides which notify calls are sent.
    /// </summary>
    private int _reportedCommentCount;

    public EpisodeDetails_RecyclerAdapter(EpisodeWithShowInfo episodeWithShowInfo, DateTime? watchedAt)
    {
        this._episodeWithShowInfo = episodeWithShowInfo;
        this._watchedAt = watchedAt;
        _comments = new EpisodeCommentsDatasource(episodeWithShowInfo.ShowInfo!.Id, episodeWithShowInfo.Episode!.Season, episodeWithShowInfo.Episode.Number, false);
        _reportedCommentCount = _comments.Count;
        _comments.PropertyChanged += OnEpisodeCommentsDatasourcePropertyChanged;
    }

    private void OnEpisodeCommentsDatasourcePropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Only IsLoading changes lead to a diff, so content that changes without one is not
        // reported to the RecyclerView.
        if (e.PropertyName != nameof(EpisodeCommentsDatasource.IsLoading))
        {
            return;
        }

        // Comment i sits at adapter position i + 1 because position 0 is taken by the header.
        // A reload (after a comment is deleted) clears the list first: the rows it dropped go.
        for (int i = _reportedCommentCount; i > _comments.Count; i--)
        {
            // Example: with 5 reported and 2 now, this removes positions 5, 4 and 3, the last
            // comment rows, highest first.
            NotifyItemRemoved(i);
        }
        for (int i = _reportedCommentCount; i < _comments.Count; i++)
        {
            // Example: with 2 reported and 5 now, this inserts positions 3, 4 and 5. The footer
            // moves to position 6.
            NotifyItemInserted(i + 1);
        }
        // Stored only after both loops, so the next change is diffed from what was just reported.
        _reportedCommentCount = _comments.Count;
    }

    public override int ItemCount
    {
        get
        {
            // With no comments there are still two rows: the header at 0 and the footer at 1.
            return 2 /*header + footer*/ + _comments.Count;
        }
    }

    public override int GetItemViewType(int position)
    {
        if (position <= 0)
        {
            return ViewTypeTopHeader;
        }

        // The footer sits right after the last comment; with 3 comments it is at position 4.
        if (position == _comments.Count + 1)
        {
            return ViewTypeFooter;
        }

        // Position 1 maps to comment index 0 because of the header offset.
        if (_comments[position - 1].IsAd)
        {
            return ViewTypeAd;
        }

        return ViewTypeComment;
    }

    public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
    {
        switch (viewType)
        {
            case ViewTypeAd:
                {
                    View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.show_details_comments_view_holder, parent, false);
                    return new ShowDetailsCommentsViewHolder(itemView, isFooter: false, _comments, isAd: true);
                }
            case ViewTypeFooter:
                {
                    View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.show_details_comments_footer_view_holder, parent, false);
                    return new ShowDetailsCommentsViewHolder(itemView, isFooter: true, _comments, isAd: false);
                }
            case ViewTypeComment:
                {
                    View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.show_details_comments_recyclerview_viewholder_new, parent, false);
                    return new ShowDetailsCommentsViewHolder(itemView, isFooter: false, _comments, isAd: false);
                }
            // Any unknown view type also gets the header holder.
            case ViewTypeTopHeader:
            default:
                {
                    View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.episode_details_layout, parent, false);
                    return new com.lorvavex.mirovia.Services.MessageService.EpisodeDetails.EpisodeDetailsViewHolder(itemView, _watchedAt);
                }
        }
    }

    public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
    {
        if (holder is com.lorvavex.mirovia.Services.MessageService.EpisodeDetails.EpisodeDetailsViewHolder headeredrviewHolder)
        {
            headeredrviewHolder.Fill(_episodeWithShowInfo);
        }

        if (holder is ShowDetailsCommentsViewHolder commentsviewHolder)
        {
            // Footer position: it is filled with a null comment instead of indexing past the end
            // of the list.
            if (position - 1 == _comments.Count)
            {
                commentsviewHolder.Fill(null, false);
                return;
            }

            var comment = _comments[position - 1];
            commentsviewHolder.Fill(comment, false);
        }
    }

    public override void OnViewRecycled(Java.Lang.Object holder)
    {
        base.OnViewRecycled(holder);
    }
}
