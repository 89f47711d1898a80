/*
 * Reacts to swipes on the recommendation card stack: a left swipe removes the swiped suggestion
 * through the view model and an upward swipe adds it, while every other callback and swipe
 * direction is ignored.
 */
using Android.Views;
using Com.Pridalin.Android.Cardstackview;
using Java.Lang;

namespace MIROVIA.Droid.UI.Views.Recommendations {
	/// <summary>
	/// Implémentation de l'interface ICardStackListener permettant de gérer des événements de notre <see cref="Com.Pridalin.Android.Cardstackview.CardStackView"/>
	/// </summary>
	class RecommendationCardStackListener : Java.Lang.Object, ICardStackListener {
		private readonly RecommendationView _recommendationView;

		public RecommendationCardStackListener(RecommendationView recommendationView) {
			_recommendationView = recommendationView;
		}

		public void OnCardAppeared(View p0, int p1) { }

		public void OnCardCanceled() { }

		public void OnCardDisappeared(View p0, int p1) { }

		public void OnCardDragging(Direction p0, float p1) { }

		public void OnCardRewound() { }

		public void OnCardSwiped(Direction p0) {
			if (p0 == Direction.Left) {
				// The swiped card's index is taken as one below the layout manager's top position,
				// so a top position of 5 gives index 4.
				var pos = _recommendationView._cardStackLayoutManager.TopPosition - 1;
				_recommendationView.ViewModel.RemoveSuggestionAsync(pos);
			}

			if (p0 == Direction.Top) {
				var pos = _recommendationView._cardStackLayoutManager.TopPosition - 1;
				_recommendationView.ViewModel.AddSuggestion(in pos);
			}
		}
	}
}
