namespace MIROVIA.i18n {
    using System;
    
    
    /// <summary>
    ///   Une classe de ressource fortement typée destinée, entre autres, à la consultation des chaînes de caractères localisées.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder.
    // à l'aide d'un outil, tel que ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis réexécutez ResGen
    // avec l'option /str ou régénérez votre projet VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Translations {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Translations() {
        }
        
        /// <summary>
        ///   Retourne l'instance ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("MIROVIA.Core.strings.Translations", typeof(Translations).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Remplace la propriété CurrentUICulture du thread actuel pour toutes
        ///   les recherches de ressources à l'aide de cette classes de ressource fortement typée.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à TVShow Time S4W
        ///Version: {0}
        ///
        ///Do you like this app and want to support it?
        ///• Unlock custom UI and time measurment
        ///
        ///
        ///
        ///.
        /// </summary>
        public static string About_DescriptionFormat {
            get {
                return ResourceManager.GetString("About_DescriptionFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Please write your comment in at least 5 words.
        /// </summary>
        public static string AddComment_AtLeast5Words {
            get {
                return ResourceManager.GetString("AddComment_AtLeast5Words", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à TVShow Time only accepts English comments.
        /// </summary>
        public static string AddComment_InEnglish {
            get {
                return ResourceManager.GetString("AddComment_InEnglish", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ad banner .
        /// </summary>
        public static string AdDisplayControl_Placeholder_Text {
            get {
                return ResourceManager.GetString("AdDisplayControl_Placeholder_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Always.
        /// </summary>
        public static string AvailableSeasonCollapsingMode_Always {
            get {
                return ResourceManager.GetString("AvailableSeasonCollapsingMode_Always", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à If fully seen.
        /// </summary>
        public static string AvailableSeasonCollapsingMode_IfFullySeen {
            get {
                return ResourceManager.GetString("AvailableSeasonCollapsingMode_IfFullySeen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à If fully seen or not containing episodes to see.
        /// </summary>
        public static string AvailableSeasonCollapsingMode_IfFullySeenOrNotNextToSee {
            get {
                return ResourceManager.GetString("AvailableSeasonCollapsingMode_IfFullySeenOrNotNextToSee", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Never.
        /// </summary>
        public static string AvailableSeasonCollapsingMode_Never {
            get {
                return ResourceManager.GetString("AvailableSeasonCollapsingMode_Never", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Could not connect to the store, please make sure your device has internet connection and you are not connected to a wifi without internet.
        /// </summary>
        public static string Billing_CannotConnectYouToTheStore {
            get {
                return ResourceManager.GetString("Billing_CannotConnectYouToTheStore", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Enable calendar synchronization?.
        /// </summary>
        public static string CalendarSyncEnabledQuestion {
            get {
                return ResourceManager.GetString("CalendarSyncEnabledQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à [Unknow age].
        /// </summary>
        public static string Cast_Code_UnknowAge {
            get {
                return ResourceManager.GetString("Cast_Code_UnknowAge", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à [{0} years old].
        /// </summary>
        public static string Cast_Code_Years {
            get {
                return ResourceManager.GetString("Cast_Code_Years", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Version: {0} - Changelog.
        /// </summary>
        public static string Changelog_CurrentVersionFormat {
            get {
                return ResourceManager.GetString("Changelog_CurrentVersionFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Hi,
        ///
        ///This is the first time you launch this version of the S4W. Here are the major changes done since the last time you launched the app. I hope you'll enjoy it!
        ///.
        /// </summary>
        public static string ChangeLog_Intro {
            get {
                return ResourceManager.GetString("ChangeLog_Intro", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Share with TVShow Time S4W.
        /// </summary>
        public static string CheckinEpisode_ShareWithFormat {
            get {
                return ResourceManager.GetString("CheckinEpisode_ShareWithFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Skip.
        /// </summary>
        public static string CheckinEpisodeView_CancelAction_Content {
            get {
                return ResourceManager.GetString("CheckinEpisodeView_CancelAction_Content", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Would you like to cancel your previous check-in to say you are watching this episode?.
        /// </summary>
        public static string CheckinEpisodeView_CancelCurrentCheckinQuestion_Text {
            get {
                return ResourceManager.GetString("CheckinEpisodeView_CancelCurrentCheckinQuestion_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Cancel.
        /// </summary>
        public static string CheckinEpisodeView_CancelQuestionSmall_Text {
            get {
                return ResourceManager.GetString("CheckinEpisodeView_CancelQuestionSmall_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Checkin now.
        /// </summary>
        public static string CheckinEpisodeView_CheckinAction_Content {
            get {
                return ResourceManager.GetString("CheckinEpisodeView_CheckinAction_Content", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Eventually add what you think..
        /// </summary>
        public static string CheckinEpisodeView_PlaceholderText {
            get {
                return ResourceManager.GetString("CheckinEpisodeView_PlaceholderText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à You are already watching something on TVShow Time.
        /// </summary>
        public static string CheckinEpisodeView_YouAreAlreadyWatchingSomething_Text {
            get {
                return ResourceManager.GetString("CheckinEpisodeView_YouAreAlreadyWatchingSomething_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à You are watching.
        /// </summary>
        public static string CheckinEpisodeView_YouAreAWatchingSomething_Text {
            get {
                return ResourceManager.GetString("CheckinEpisodeView_YouAreAWatchingSomething_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Display profile.
        /// </summary>
        public static string Comment_DisplayUserProfile {
            get {
                return ResourceManager.GetString("Comment_DisplayUserProfile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Most likes.
        /// </summary>
        public static string CommentsSorting_Label_Likes {
            get {
                return ResourceManager.GetString("CommentsSorting_Label_Likes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Newest.
        /// </summary>
        public static string CommentsSorting_Label_Newest {
            get {
                return ResourceManager.GetString("CommentsSorting_Label_Newest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Oldest.
        /// </summary>
        public static string CommentsSorting_Label_Oldest {
            get {
                return ResourceManager.GetString("CommentsSorting_Label_Oldest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Most replies.
        /// </summary>
        public static string CommentsSorting_Label_Replies {
            get {
                return ResourceManager.GetString("CommentsSorting_Label_Replies", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Buy.
        /// </summary>
        public static string Donation_Button_Calendar_Text {
            get {
                return ResourceManager.GetString("Donation_Button_Calendar_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Buy now.
        /// </summary>
        public static string Donation_Button_Combo_Text {
            get {
                return ResourceManager.GetString("Donation_Button_Combo_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Buy.
        /// </summary>
        public static string Donation_Button_RemoveAds_Text {
            get {
                return ResourceManager.GetString("Donation_Button_RemoveAds_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Restore your purchases.
        /// </summary>
        public static string Donation_Button_Restore_Text {
            get {
                return ResourceManager.GetString("Donation_Button_Restore_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Donate.
        /// </summary>
        public static string Donation_Button_SayThankYou_Text {
            get {
                return ResourceManager.GetString("Donation_Button_SayThankYou_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Buy.
        /// </summary>
        public static string Donation_Button_UICustomize_Text {
            get {
                return ResourceManager.GetString("Donation_Button_UICustomize_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à The app is totally free, but if you like it and want to say thank you, here are few options, thank you for your support!.
        /// </summary>
        public static string Donation_ExplanationTextPart_Text {
            get {
                return ResourceManager.GetString("Donation_ExplanationTextPart_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à One time - short time support.
        /// </summary>
        public static string Donation_OneTime_Header {
            get {
                return ResourceManager.GetString("Donation_OneTime_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à T V S T S4W - Say thank you!.
        /// </summary>
        public static string Donation_PageTitle_Text {
            get {
                return ResourceManager.GetString("Donation_PageTitle_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à PayPal{0}1 hour: 1,50 € {0}1 day: 3 € {0}1 week: 5 € {0}1 month: 15 € {0}1 year: 25 €.
        /// </summary>
        public static string Donation_Paypal {
            get {
                return ResourceManager.GetString("Donation_Paypal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Recurring subscription - Long time support.
        /// </summary>
        public static string Donation_SubscriptionEvery3Month_Header {
            get {
                return ResourceManager.GetString("Donation_SubscriptionEvery3Month_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à - Supported by: {0}.
        /// </summary>
        public static string Donation_SubscriptionEvery3Month_PriceAddition {
            get {
                return ResourceManager.GetString("Donation_SubscriptionEvery3Month_PriceAddition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Do you want to add show {0} to your collection?.
        /// </summary>
        public static string Episode_Code_Add_QuestionContent {
            get {
                return ResourceManager.GetString("Episode_Code_Add_QuestionContent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Show {0} is not in your collection.
        /// </summary>
        public static string Episode_Code_Add_QuestionTitle {
            get {
                return ResourceManager.GetString("Episode_Code_Add_QuestionTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Error while marking your episode as not seen.
        /// </summary>
        public static string Episode_Code_UpdateSeenInfo_ErrorMarkingAsNotSeen {
            get {
                return ResourceManager.GetString("Episode_Code_UpdateSeenInfo_ErrorMarkingAsNotSeen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Error while marking your episode as seen.
        /// </summary>
        public static string Episode_Code_UpdateSeenInfo_ErrorMarkingAsSeen {
            get {
                return ResourceManager.GetString("Episode_Code_UpdateSeenInfo_ErrorMarkingAsSeen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Unknow episode.
        /// </summary>
        public static string Episode_UnknowTitle {
            get {
                return ResourceManager.GetString("Episode_UnknowTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Aired at: {0}.
        /// </summary>
        public static string Episodedetails_AiredAtFormat {
            get {
                return ResourceManager.GetString("Episodedetails_AiredAtFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Do you want to rate this episode?.
        /// </summary>
        public static string Episodedetails_RateThisEpisode_Content {
            get {
                return ResourceManager.GetString("Episodedetails_RateThisEpisode_Content", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Runtime: {0}.
        /// </summary>
        public static string EpisodeDetails_Runtime {
            get {
                return ResourceManager.GetString("EpisodeDetails_Runtime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Set as not seen.
        /// </summary>
        public static string Episodedetails_SetAsNotSeen_Content {
            get {
                return ResourceManager.GetString("Episodedetails_SetAsNotSeen_Content", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Set as seen.
        /// </summary>
        public static string Episodedetails_SetAsSeen_Content {
            get {
                return ResourceManager.GetString("Episodedetails_SetAsSeen_Content", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Watched at: {0}.
        /// </summary>
        public static string Episodedetails_WatchedAtFormat {
            get {
                return ResourceManager.GetString("Episodedetails_WatchedAtFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Where to watch.
        /// </summary>
        public static string EpisodeDetails_WhereToWatch {
            get {
                return ResourceManager.GetString("EpisodeDetails_WhereToWatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0}.
        /// </summary>
        public static string EpisodeDetails_WhereToWatchCountry {
            get {
                return ResourceManager.GetString("EpisodeDetails_WhereToWatchCountry", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Where to watch.
        /// </summary>
        public static string EpisodeDetails_WhereToWatchSettingsName {
            get {
                return ResourceManager.GetString("EpisodeDetails_WhereToWatchSettingsName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Your rating: {0}.
        /// </summary>
        public static string EpisodeDetails_YourRatingFormat {
            get {
                return ResourceManager.GetString("EpisodeDetails_YourRatingFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à E{0}.
        /// </summary>
        public static string EpisodeFormat_Absolute {
            get {
                return ResourceManager.GetString("EpisodeFormat_Absolute", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0}.
        /// </summary>
        public static string EpisodeFormat_AbsoluteWithoutPrefix {
            get {
                return ResourceManager.GetString("EpisodeFormat_AbsoluteWithoutPrefix", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à S{0}E{1}.
        /// </summary>
        public static string EpisodeFormat_SeasonAndEpisode {
            get {
                return ResourceManager.GetString("EpisodeFormat_SeasonAndEpisode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à s{0}e{1}.
        /// </summary>
        public static string EpisodeFormat_SeasonAndEpisodeLowerCase {
            get {
                return ResourceManager.GetString("EpisodeFormat_SeasonAndEpisodeLowerCase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à S{0}|E{1}.
        /// </summary>
        public static string EpisodeFormat_SeasonAndEpisodePipeSeparated {
            get {
                return ResourceManager.GetString("EpisodeFormat_SeasonAndEpisodePipeSeparated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à S{0} E{1}.
        /// </summary>
        public static string EpisodeFormat_SeasonAndEpisodeSpaceSeparated {
            get {
                return ResourceManager.GetString("EpisodeFormat_SeasonAndEpisodeSpaceSeparated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à S{0}X{1}.
        /// </summary>
        public static string EpisodeFormat_SeasonAndEpisodeXSeparated {
            get {
                return ResourceManager.GetString("EpisodeFormat_SeasonAndEpisodeXSeparated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Do you want to mark previous episode as seen too?.
        /// </summary>
        public static string Episodes_SetPreviousEpisodeAsSeenTooQuestion {
            get {
                return ResourceManager.GetString("Episodes_SetPreviousEpisodeAsSeenTooQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Aired date (from oldeset to newest).
        /// </summary>
        public static string EpisodesSorting_Label_AiredDate {
            get {
                return ResourceManager.GetString("EpisodesSorting_Label_AiredDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Aired date (from newest to oldest).
        /// </summary>
        public static string EpisodesSorting_Label_AiredDateReverse {
            get {
                return ResourceManager.GetString("EpisodesSorting_Label_AiredDateReverse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0}: {1}.
        ///{2}.
        /// </summary>
        public static string Error_GenericText_Part1_Text {
            get {
                return ResourceManager.GetString("Error_GenericText_Part1_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à OK.
        /// </summary>
        public static string Frame_Code_OkButton {
            get {
                return ResourceManager.GetString("Frame_Code_OkButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Yes.
        /// </summary>
        public static string Frame_Code_YesButton {
            get {
                return ResourceManager.GetString("Frame_Code_YesButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à No.
        /// </summary>
        public static string Frame_NoButton_Content {
            get {
                return ResourceManager.GetString("Frame_NoButton_Content", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Yes.
        /// </summary>
        public static string Frame_YesButton_Content {
            get {
                return ResourceManager.GetString("Frame_YesButton_Content", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Action.
        /// </summary>
        public static string GenreName_action {
            get {
                return ResourceManager.GetString("GenreName_action", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Adventure.
        /// </summary>
        public static string GenreName_adventure {
            get {
                return ResourceManager.GetString("GenreName_adventure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Animation.
        /// </summary>
        public static string GenreName_animation {
            get {
                return ResourceManager.GetString("GenreName_animation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Anime.
        /// </summary>
        public static string GenreName_anime {
            get {
                return ResourceManager.GetString("GenreName_anime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Biography.
        /// </summary>
        public static string GenreName_biography {
            get {
                return ResourceManager.GetString("GenreName_biography", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Children.
        /// </summary>
        public static string GenreName_children {
            get {
                return ResourceManager.GetString("GenreName_children", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Comedy.
        /// </summary>
        public static string GenreName_comedy {
            get {
                return ResourceManager.GetString("GenreName_comedy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Crime.
        /// </summary>
        public static string GenreName_crime {
            get {
                return ResourceManager.GetString("GenreName_crime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Documentary.
        /// </summary>
        public static string GenreName_documentary {
            get {
                return ResourceManager.GetString("GenreName_documentary", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Drama.
        /// </summary>
        public static string GenreName_drama {
            get {
                return ResourceManager.GetString("GenreName_drama", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Family.
        /// </summary>
        public static string GenreName_family {
            get {
                return ResourceManager.GetString("GenreName_family", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à D&amp;D.
        /// </summary>
        public static string GenreName_fantasy {
            get {
                return ResourceManager.GetString("GenreName_fantasy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Game Show.
        /// </summary>
        public static string GenreName_game_show {
            get {
                return ResourceManager.GetString("GenreName_game_show", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à History.
        /// </summary>
        public static string GenreName_history {
            get {
                return ResourceManager.GetString("GenreName_history", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Holidays.
        /// </summary>
        public static string GenreName_holiday {
            get {
                return ResourceManager.GetString("GenreName_holiday", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Home and Garden.
        /// </summary>
        public static string GenreName_home_and_garden {
            get {
                return ResourceManager.GetString("GenreName_home_and_garden", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Horror.
        /// </summary>
        public static string GenreName_horror {
            get {
                return ResourceManager.GetString("GenreName_horror", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Music.
        /// </summary>
        public static string GenreName_music {
            get {
                return ResourceManager.GetString("GenreName_music", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Musical.
        /// </summary>
        public static string GenreName_musical {
            get {
                return ResourceManager.GetString("GenreName_musical", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mystery.
        /// </summary>
        public static string GenreName_mystery {
            get {
                return ResourceManager.GetString("GenreName_mystery", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à News.
        /// </summary>
        public static string GenreName_news {
            get {
                return ResourceManager.GetString("GenreName_news", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à [No genre].
        /// </summary>
        public static string GenreName_none {
            get {
                return ResourceManager.GetString("GenreName_none", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Reality.
        /// </summary>
        public static string GenreName_reality {
            get {
                return ResourceManager.GetString("GenreName_reality", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Romance.
        /// </summary>
        public static string GenreName_romance {
            get {
                return ResourceManager.GetString("GenreName_romance", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Science-Fiction.
        /// </summary>
        public static string GenreName_science_fiction {
            get {
                return ResourceManager.GetString("GenreName_science_fiction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Short.
        /// </summary>
        public static string GenreName_short {
            get {
                return ResourceManager.GetString("GenreName_short", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Soap.
        /// </summary>
        public static string GenreName_soap {
            get {
                return ResourceManager.GetString("GenreName_soap", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Special Interest.
        /// </summary>
        public static string GenreName_special_interest {
            get {
                return ResourceManager.GetString("GenreName_special_interest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sporting Event.
        /// </summary>
        public static string GenreName_sporting_event {
            get {
                return ResourceManager.GetString("GenreName_sporting_event", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Superhero.
        /// </summary>
        public static string GenreName_superhero {
            get {
                return ResourceManager.GetString("GenreName_superhero", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Suspense.
        /// </summary>
        public static string GenreName_suspense {
            get {
                return ResourceManager.GetString("GenreName_suspense", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Talk Show.
        /// </summary>
        public static string GenreName_talk_show {
            get {
                return ResourceManager.GetString("GenreName_talk_show", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Thriller.
        /// </summary>
        public static string GenreName_thriller {
            get {
                return ResourceManager.GetString("GenreName_thriller", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à TV Show.
        /// </summary>
        public static string GenreName_tv_show {
            get {
                return ResourceManager.GetString("GenreName_tv_show", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à War.
        /// </summary>
        public static string GenreName_war {
            get {
                return ResourceManager.GetString("GenreName_war", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Western.
        /// </summary>
        public static string GenreName_western {
            get {
                return ResourceManager.GetString("GenreName_western", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à An ad will be displayed..
        /// </summary>
        public static string Global_AnAdWillBeDisplayed {
            get {
                return ResourceManager.GetString("Global_AnAdWillBeDisplayed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Cancel.
        /// </summary>
        public static string Global_Cancel {
            get {
                return ResourceManager.GetString("Global_Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Learn more.
        /// </summary>
        public static string Global_Code_LearnMore {
            get {
                return ResourceManager.GetString("Global_Code_LearnMore", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Delete.
        /// </summary>
        public static string Global_Delete_Text {
            get {
                return ResourceManager.GetString("Global_Delete_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Doing the operation.
        /// </summary>
        public static string Global_DoingTheOperation {
            get {
                return ResourceManager.GetString("Global_DoingTheOperation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à No more space left on your device, the database could not be created. Please clear your device space to fix this issue..
        /// </summary>
        public static string Global_Error_NoMoreSpaceOnDeviceException {
            get {
                return ResourceManager.GetString("Global_Error_NoMoreSpaceOnDeviceException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sync failure because of a Trakt problem..
        /// </summary>
        public static string Global_Error_SyncFailureBecauseOfTrakt {
            get {
                return ResourceManager.GetString("Global_Error_SyncFailureBecauseOfTrakt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Exit demo.
        /// </summary>
        public static string Global_ExitDemo {
            get {
                return ResourceManager.GetString("Global_ExitDemo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Filters.
        /// </summary>
        public static string Global_Filters {
            get {
                return ResourceManager.GetString("Global_Filters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Its done !.
        /// </summary>
        public static string Global_ItsDone {
            get {
                return ResourceManager.GetString("Global_ItsDone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Loading.
        /// </summary>
        public static string Global_Loading {
            get {
                return ResourceManager.GetString("Global_Loading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Load more items.
        /// </summary>
        public static string Global_LoadMoreButton_Text {
            get {
                return ResourceManager.GetString("Global_LoadMoreButton_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Movies.
        /// </summary>
        public static string Global_Movies {
            get {
                return ResourceManager.GetString("Global_Movies", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Nothing to display here !.
        /// </summary>
        public static string Global_NothingToDisplayHere_Text {
            get {
                return ResourceManager.GetString("Global_NothingToDisplayHere_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0} days.
        /// </summary>
        public static string Global_TimeSpan_Day_Plural {
            get {
                return ResourceManager.GetString("Global_TimeSpan_Day_Plural", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0} day.
        /// </summary>
        public static string Global_TimeSpan_Day_Single {
            get {
                return ResourceManager.GetString("Global_TimeSpan_Day_Single", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0} hours.
        /// </summary>
        public static string Global_TimeSpan_Hour_Plural {
            get {
                return ResourceManager.GetString("Global_TimeSpan_Hour_Plural", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0} hour.
        /// </summary>
        public static string Global_TimeSpan_Hour_Single {
            get {
                return ResourceManager.GetString("Global_TimeSpan_Hour_Single", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0} minutes.
        /// </summary>
        public static string Global_TimeSpan_Minute_Plural {
            get {
                return ResourceManager.GetString("Global_TimeSpan_Minute_Plural", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0} minute.
        /// </summary>
        public static string Global_TimeSpan_Minute_Single {
            get {
                return ResourceManager.GetString("Global_TimeSpan_Minute_Single", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0} months.
        /// </summary>
        public static string Global_TimeSpan_Month_Plural {
            get {
                return ResourceManager.GetString("Global_TimeSpan_Month_Plural", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0} month.
        /// </summary>
        public static string Global_TimeSpan_Month_Single {
            get {
                return ResourceManager.GetString("Global_TimeSpan_Month_Single", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0}d.
        /// </summary>
        public static string Global_TimeSpan_Small_Day {
            get {
                return ResourceManager.GetString("Global_TimeSpan_Small_Day", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0}h.
        /// </summary>
        public static string Global_TimeSpan_Small_Hour {
            get {
                return ResourceManager.GetString("Global_TimeSpan_Small_Hour", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0}min.
        /// </summary>
        public static string Global_TimeSpan_Small_Minute {
            get {
                return ResourceManager.GetString("Global_TimeSpan_Small_Minute", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Opening page.
        /// </summary>
        public static string Global_openingPage {
            get {
                return ResourceManager.GetString("Global_openingPage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à This rating is not displayed since you has not rate this item.
        ///Rate it on trakt.tv to see this rating.
        ///Only the rating of viewers who watched this item are displayed..
        /// </summary>
        public static string Global_RatingHidedBecauseNotRatedYourself {
            get {
                return ResourceManager.GetString("Global_RatingHidedBecauseNotRatedYourself", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Share.
        /// </summary>
        public static string Global_Share_Label {
            get {
                return ResourceManager.GetString("Global_Share_Label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Cancelled.
        /// </summary>
        public static string Global_ShowStatus_Canceled {
            get {
                return ResourceManager.GetString("Global_ShowStatus_Canceled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ended.
        /// </summary>
        public static string Global_ShowStatus_Ended {
            get {
                return ResourceManager.GetString("Global_ShowStatus_Ended", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à In Production.
        /// </summary>
        public static string Global_ShowStatus_InProduction {
            get {
                return ResourceManager.GetString("Global_ShowStatus_InProduction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Planned.
        /// </summary>
        public static string Global_ShowStatus_Planned {
            get {
                return ResourceManager.GetString("Global_ShowStatus_Planned", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Released.
        /// </summary>
        public static string Global_ShowStatus_Released {
            get {
                return ResourceManager.GetString("Global_ShowStatus_Released", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Returning.
        /// </summary>
        public static string Global_ShowStatus_Returning {
            get {
                return ResourceManager.GetString("Global_ShowStatus_Returning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Calendar.
        /// </summary>
        public static string Global_TabSection_Calendar {
            get {
                return ResourceManager.GetString("Global_TabSection_Calendar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Discover.
        /// </summary>
        public static string Global_TabSection_Discover {
            get {
                return ResourceManager.GetString("Global_TabSection_Discover", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à History.
        /// </summary>
        public static string Global_TabSection_History {
            get {
                return ResourceManager.GetString("Global_TabSection_History", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à User history.
        /// </summary>
        public static string Global_TabSection_HistoryPanelTitle {
            get {
                return ResourceManager.GetString("Global_TabSection_HistoryPanelTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Shows.
        /// </summary>
        public static string Global_TabSection_Shows {
            get {
                return ResourceManager.GetString("Global_TabSection_Shows", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Stats.
        /// </summary>
        public static string Global_TabSection_Stats {
            get {
                return ResourceManager.GetString("Global_TabSection_Stats", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Your shows.
        /// </summary>
        public static string Global_TabSection_YourShows {
            get {
                return ResourceManager.GetString("Global_TabSection_YourShows", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à TV Shows.
        /// </summary>
        public static string Global_TVShows {
            get {
                return ResourceManager.GetString("Global_TVShows", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Unknow.
        /// </summary>
        public static string Global_Unknow {
            get {
                return ResourceManager.GetString("Global_Unknow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Validate.
        /// </summary>
        public static string Global_Validate {
            get {
                return ResourceManager.GetString("Global_Validate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à votes.
        /// </summary>
        public static string Global_VotePlural {
            get {
                return ResourceManager.GetString("Global_VotePlural", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à vote.
        /// </summary>
        public static string Global_VoteSingle {
            get {
                return ResourceManager.GetString("Global_VoteSingle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à What do you think of it ?.
        /// </summary>
        public static string Global_WhatDoYouThinkOfIt {
            get {
                return ResourceManager.GetString("Global_WhatDoYouThinkOfIt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à When.
        /// </summary>
        public static string Global_When {
            get {
                return ResourceManager.GetString("Global_When", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à You.
        /// </summary>
        public static string Global_You {
            get {
                return ResourceManager.GetString("Global_You", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Remove.
        /// </summary>
        public static string HistoryItem_Remove {
            get {
                return ResourceManager.GetString("HistoryItem_Remove", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à About.
        /// </summary>
        public static string Home_AppBar_About_Label {
            get {
                return ResourceManager.GetString("Home_AppBar_About_Label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Add.
        /// </summary>
        public static string Home_AppBar_Add_Label {
            get {
                return ResourceManager.GetString("Home_AppBar_Add_Label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Settings.
        /// </summary>
        public static string Home_AppBar_AppSettings_Label {
            get {
                return ResourceManager.GetString("Home_AppBar_AppSettings_Label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Full refresh.
        /// </summary>
        public static string Home_AppBar_FullRefresh_Label {
            get {
                return ResourceManager.GetString("Home_AppBar_FullRefresh_Label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Home.
        /// </summary>
        public static string Home_AppBar_Home_Label {
            get {
                return ResourceManager.GetString("Home_AppBar_Home_Label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Import.
        /// </summary>
        public static string Home_AppBar_Import_Label {
            get {
                return ResourceManager.GetString("Home_AppBar_Import_Label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Refresh.
        /// </summary>
        public static string Home_AppBar_Refresh_Label {
            get {
                return ResourceManager.GetString("Home_AppBar_Refresh_Label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Donation.
        /// </summary>
        public static string Home_AppBar_SayThankYou_Label {
            get {
                return ResourceManager.GetString("Home_AppBar_SayThankYou_Label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à 3 days ago.
        /// </summary>
        public static string Home_Code_Incoming_BeforeYesterday {
            get {
                return ResourceManager.GetString("Home_Code_Incoming_BeforeYesterday", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à s.
        /// </summary>
        public static string Home_Code_Incoming_DayNameSuffix {
            get {
                return ResourceManager.GetString("Home_Code_Incoming_DayNameSuffix", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à d.
        /// </summary>
        public static string Home_Code_Incoming_DaySymbol {
            get {
                return ResourceManager.GetString("Home_Code_Incoming_DaySymbol", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à In {0} days.
        /// </summary>
        public static string Home_Code_Incoming_InXDaysPlural {
            get {
                return ResourceManager.GetString("Home_Code_Incoming_InXDaysPlural", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à in {0} day.
        /// </summary>
        public static string Home_Code_Incoming_InXDaysSingle {
            get {
                return ResourceManager.GetString("Home_Code_Incoming_InXDaysSingle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Later.
        /// </summary>
        public static string Home_Code_Incoming_Later {
            get {
                return ResourceManager.GetString("Home_Code_Incoming_Later", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Today.
        /// </summary>
        public static string Home_Code_Incoming_Today {
            get {
                return ResourceManager.GetString("Home_Code_Incoming_Today", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Tomorrow.
        /// </summary>
        public static string Home_Code_Incoming_Tomorrow {
            get {
                return ResourceManager.GetString("Home_Code_Incoming_Tomorrow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0} days ago.
        /// </summary>
        public static string Home_Code_Incoming_XDaysAgoPlural {
            get {
                return ResourceManager.GetString("Home_Code_Incoming_XDaysAgoPlural", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0} day ago.
        /// </summary>
        public static string Home_Code_Incoming_XDaysAgoSingle {
            get {
                return ResourceManager.GetString("Home_Code_Incoming_XDaysAgoSingle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Yesterday.
        /// </summary>
        public static string Home_Code_Incoming_Yesterday {
            get {
                return ResourceManager.GetString("Home_Code_Incoming_Yesterday", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Your shows.
        /// </summary>
        public static string Home_Code_MyShowPanelHeader_Default {
            get {
                return ResourceManager.GetString("Home_Code_MyShowPanelHeader_Default", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Your shows ({0} shows).
        /// </summary>
        public static string Home_Code_MyShowPanelHeader_MultipleShowFormat {
            get {
                return ResourceManager.GetString("Home_Code_MyShowPanelHeader_MultipleShowFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Your show.
        /// </summary>
        public static string Home_Code_MyShowPanelHeader_OneShowOnly {
            get {
                return ResourceManager.GetString("Home_Code_MyShowPanelHeader_OneShowOnly", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Hidden shows ({0} shows)*.
        /// </summary>
        public static string Home_Code_MyShowsHiddenGroupHeader_Plural {
            get {
                return ResourceManager.GetString("Home_Code_MyShowsHiddenGroupHeader_Plural", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Hidden show*.
        /// </summary>
        public static string Home_Code_MyShowsHiddenGroupHeader_Single {
            get {
                return ResourceManager.GetString("Home_Code_MyShowsHiddenGroupHeader_Single", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Show to start ({0} shows).
        /// </summary>
        public static string Home_Code_MyShowToStartGroupHeaderPlural {
            get {
                return ResourceManager.GetString("Home_Code_MyShowToStartGroupHeaderPlural", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Show to start.
        /// </summary>
        public static string Home_Code_MyShowToStartGroupHeaderSingular {
            get {
                return ResourceManager.GetString("Home_Code_MyShowToStartGroupHeaderSingular", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Finished shows with episode to see ({0} shows).
        /// </summary>
        public static string Home_Code_MyShowWithEpisodeToSeeButEndedGroupHeader_Plural {
            get {
                return ResourceManager.GetString("Home_Code_MyShowWithEpisodeToSeeButEndedGroupHeader_Plural", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Finished show with episode to see.
        /// </summary>
        public static string Home_Code_MyShowWithEpisodeToSeeButEndedGroupHeader_Single {
            get {
                return ResourceManager.GetString("Home_Code_MyShowWithEpisodeToSeeButEndedGroupHeader_Single", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Shows with episode to see ({0} shows).
        /// </summary>
        public static string Home_Code_MyShowWithEpisodeToSeeGroupHeader_Plural {
            get {
                return ResourceManager.GetString("Home_Code_MyShowWithEpisodeToSeeGroupHeader_Plural", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Show with episode to see.
        /// </summary>
        public static string Home_Code_MyShowWithEpisodeToSeeGroupHeader_Single {
            get {
                return ResourceManager.GetString("Home_Code_MyShowWithEpisodeToSeeGroupHeader_Single", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Running shows with episode to see ({0} shows).
        /// </summary>
        public static string Home_Code_MyShowWithEpisodeToSeeNotEndedGroupHeader_Plural {
            get {
                return ResourceManager.GetString("Home_Code_MyShowWithEpisodeToSeeNotEndedGroupHeader_Plural", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Running show with episode to see.
        /// </summary>
        public static string Home_Code_MyShowWithEpisodeToSeeNotEndedGroupHeader_Single {
            get {
                return ResourceManager.GetString("Home_Code_MyShowWithEpisodeToSeeNotEndedGroupHeader_Single", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Caught Up watched shows ({0} shows)*.
        /// </summary>
        public static string Home_Code_MyShowWithNoEpisodeToSeeEndedGroupHeader_Plural {
            get {
                return ResourceManager.GetString("Home_Code_MyShowWithNoEpisodeToSeeEndedGroupHeader_Plural", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Caught Up watched show*.
        /// </summary>
        public static string Home_Code_MyShowWithNoEpisodeToSeeEndedGroupHeader_Single {
            get {
                return ResourceManager.GetString("Home_Code_MyShowWithNoEpisodeToSeeEndedGroupHeader_Single", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Caught Up watching shows ({0} shows).
        /// </summary>
        public static string Home_Code_MyShowWithNoEpisodeToSeeGroupHeader_Plural {
            get {
                return ResourceManager.GetString("Home_Code_MyShowWithNoEpisodeToSeeGroupHeader_Plural", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Caught Up watching show.
        /// </summary>
        public static string Home_Code_MyShowWithNoEpisodeToSeeGroupHeader_Single {
            get {
                return ResourceManager.GetString("Home_Code_MyShowWithNoEpisodeToSeeGroupHeader_Single", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Anticipated.
        /// </summary>
        public static string Home_Code_Popular_Anticipated {
            get {
                return ResourceManager.GetString("Home_Code_Popular_Anticipated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à How to display your following actions.
        /// </summary>
        public static string Home_Code_Popular_HowToDisplayActions {
            get {
                return ResourceManager.GetString("Home_Code_Popular_HowToDisplayActions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Most watched.
        /// </summary>
        public static string Home_Code_Popular_MoviePopular {
            get {
                return ResourceManager.GetString("Home_Code_Popular_MoviePopular", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Movies released this month.
        /// </summary>
        public static string Home_Code_Popular_MoviesReleasedThisMonthFormat {
            get {
                return ResourceManager.GetString("Home_Code_Popular_MoviesReleasedThisMonthFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Trending.
        /// </summary>
        public static string Home_Code_Popular_MovieTrending {
            get {
                return ResourceManager.GetString("Home_Code_Popular_MovieTrending", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Most watched.
        /// </summary>
        public static string Home_Code_Popular_Popular {
            get {
                return ResourceManager.GetString("Home_Code_Popular_Popular", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Genre: {0}.
        /// </summary>
        public static string Home_Code_Popular_PopularGenreFormat {
            get {
                return ResourceManager.GetString("Home_Code_Popular_PopularGenreFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Recommended by the community.
        /// </summary>
        public static string Home_Code_Popular_Recommandations {
            get {
                return ResourceManager.GetString("Home_Code_Popular_Recommandations", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Episodes released this month.
        /// </summary>
        public static string Home_Code_Popular_ReleasedThisMonthFormat {
            get {
                return ResourceManager.GetString("Home_Code_Popular_ReleasedThisMonthFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Trending.
        /// </summary>
        public static string Home_Code_Popular_Trending {
            get {
                return ResourceManager.GetString("Home_Code_Popular_Trending", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Welcome, {0}. Here is what happened in the last week !.
        /// </summary>
        public static string Home_Code_WelcomeHeaderTextDefault {
            get {
                return ResourceManager.GetString("Home_Code_WelcomeHeaderTextDefault", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0}’s history.
        /// </summary>
        public static string Home_Code_WelcomeHeaderTextFormat {
            get {
                return ResourceManager.GetString("Home_Code_WelcomeHeaderTextFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Recent friends activity.
        /// </summary>
        public static string Home_FriendsHistory_SegmentHeader {
            get {
                return ResourceManager.GetString("Home_FriendsHistory_SegmentHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à You’re already up to date..
        /// </summary>
        public static string Home_Incoming_EmptyPlaceHolder_Text {
            get {
                return ResourceManager.GetString("Home_Incoming_EmptyPlaceHolder_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Cannot get calendar information from Trakt..
        /// </summary>
        public static string Home_Incoming_InError_Text {
            get {
                return ResourceManager.GetString("Home_Incoming_InError_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à on.
        /// </summary>
        public static string Home_Incoming_OnChannelLink_Text {
            get {
                return ResourceManager.GetString("Home_Incoming_OnChannelLink_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Incoming episodes.
        /// </summary>
        public static string Home_Incoming_PanelTitle_Header {
            get {
                return ResourceManager.GetString("Home_Incoming_PanelTitle_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Settings.
        /// </summary>
        public static string Home_Menu_AppSetting_Text {
            get {
                return ResourceManager.GetString("Home_Menu_AppSetting_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à API Issue.
        /// </summary>
        public static string Home_Menu_ContactMe_Reason_DataMissing {
            get {
                return ResourceManager.GetString("Home_Menu_ContactMe_Reason_DataMissing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Something else.
        /// </summary>
        public static string Home_Menu_ContactMe_Reason_OtherReason {
            get {
                return ResourceManager.GetString("Home_Menu_ContactMe_Reason_OtherReason", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Chat on Trakt.tv.
        /// </summary>
        public static string Home_Menu_ContactMe_Reason_WannaTalk {
            get {
                return ResourceManager.GetString("Home_Menu_ContactMe_Reason_WannaTalk", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Contact me.
        /// </summary>
        public static string Home_Menu_ContactMe_Text {
            get {
                return ResourceManager.GetString("Home_Menu_ContactMe_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Contact ..
        /// </summary>
        public static string Home_Menu_ContactSection_Text {
            get {
                return ResourceManager.GetString("Home_Menu_ContactSection_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable to do more.
        /// </summary>
        public static string Home_Menu_DoMoreSection_Text {
            get {
                return ResourceManager.GetString("Home_Menu_DoMoreSection_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Follow on Facebook..
        /// </summary>
        public static string Home_Menu_FollowOnFacebook_Text {
            get {
                return ResourceManager.GetString("Home_Menu_FollowOnFacebook_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable to get info.
        /// </summary>
        public static string Home_Menu_InfoSection_Text {
            get {
                return ResourceManager.GetString("Home_Menu_InfoSection_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Menu.
        /// </summary>
        public static string Home_Menu_PanelTitle_Header {
            get {
                return ResourceManager.GetString("Home_Menu_PanelTitle_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rate it on Windows Store..
        /// </summary>
        public static string Home_Menu_RateTheApp_Text {
            get {
                return ResourceManager.GetString("Home_Menu_RateTheApp_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Discover movies.
        /// </summary>
        public static string Home_MoviesListsPageTitlePlural {
            get {
                return ResourceManager.GetString("Home_MoviesListsPageTitlePlural", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Discover movie.
        /// </summary>
        public static string Home_MoviesListsPageTitleSingle {
            get {
                return ResourceManager.GetString("Home_MoviesListsPageTitleSingle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Add shows from{0}Discover page{1}..
        /// </summary>
        public static string Home_MyShow_EmptyPlaceHolder_AddAShow_Content {
            get {
                return ResourceManager.GetString("Home_MyShow_EmptyPlaceHolder_AddAShow_Content", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à You haven’t shown any shows yet. Add shows from the discover page and they’ll appear here..
        /// </summary>
        public static string Home_MyShow_EmptyPlaceHolderPart_Text {
            get {
                return ResourceManager.GetString("Home_MyShow_EmptyPlaceHolderPart_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à What you have watched.
        /// </summary>
        public static string Home_Past_PanelTitle_Header {
            get {
                return ResourceManager.GetString("Home_Past_PanelTitle_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Cannot get most watched section from Trakt..
        /// </summary>
        public static string Home_Popular_IsInError_Text {
            get {
                return ResourceManager.GetString("Home_Popular_IsInError_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Recommended shows are being removed from link toTrakt for Comedies, Children movies and Made for TV after March 2015 for TV Shows..
        /// </summary>
        public static string Home_Popular_RecommandationsBeingRemoved_Text {
            get {
                return ResourceManager.GetString("Home_Popular_RecommandationsBeingRemoved_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Top by genre.
        /// </summary>
        public static string Home_Popular_TopByGenreSectionHeader {
            get {
                return ResourceManager.GetString("Home_Popular_TopByGenreSectionHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à View more.
        /// </summary>
        public static string Home_Popular_ViewMoreButtonText {
            get {
                return ResourceManager.GetString("Home_Popular_ViewMoreButtonText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Search for more shows….
        /// </summary>
        public static string Home_SearchBoxLauncherText_Text {
            get {
                return ResourceManager.GetString("Home_SearchBoxLauncherText_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Based on your history.
        /// </summary>
        public static string Home_Suggestions_PanelTitle_Header {
            get {
                return ResourceManager.GetString("Home_Suggestions_PanelTitle_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Last week.
        /// </summary>
        public static string Home_UserHistory_Code_LastWeek {
            get {
                return ResourceManager.GetString("Home_UserHistory_Code_LastWeek", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Today.
        /// </summary>
        public static string Home_UserHistory_Code_Today {
            get {
                return ResourceManager.GetString("Home_UserHistory_Code_Today", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Yesterday.
        /// </summary>
        public static string Home_UserHistory_Code_Yesterday {
            get {
                return ResourceManager.GetString("Home_UserHistory_Code_Yesterday", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Include friends?.
        /// </summary>
        public static string Home_UserHistory_Filter_IncludeFriends {
            get {
                return ResourceManager.GetString("Home_UserHistory_Filter_IncludeFriends", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Only yours.
        /// </summary>
        public static string Home_UserHistory_Filter_OnlyYours {
            get {
                return ResourceManager.GetString("Home_UserHistory_Filter_OnlyYours", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à User history.
        /// </summary>
        public static string Home_UserHistory_PanelTitle_Header {
            get {
                return ResourceManager.GetString("Home_UserHistory_PanelTitle_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à What you do..
        /// </summary>
        public static string Home_UserHistory_SegmentHeader {
            get {
                return ResourceManager.GetString("Home_UserHistory_SegmentHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Lists you like.
        /// </summary>
        public static string Home_UserLists_Code_LikedLists {
            get {
                return ResourceManager.GetString("Home_UserLists_Code_LikedLists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0} movies ({1} followers).
        /// </summary>
        public static string Home_UserLists_Code_NumberOfElementPlural {
            get {
                return ResourceManager.GetString("Home_UserLists_Code_NumberOfElementPlural", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0} movie ({1} followers).
        /// </summary>
        public static string Home_UserLists_Code_NumberOfElementSingle {
            get {
                return ResourceManager.GetString("Home_UserLists_Code_NumberOfElementSingle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Your lists.
        /// </summary>
        public static string Home_UserLists_Code_OwnLists {
            get {
                return ResourceManager.GetString("Home_UserLists_Code_OwnLists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Lists.
        /// </summary>
        public static string Home_UserLists_PanelTitle_Header {
            get {
                return ResourceManager.GetString("Home_UserLists_PanelTitle_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à About TVShow Time S4W.
        /// </summary>
        public static string Home_UserMenu_About_Content {
            get {
                return ResourceManager.GetString("Home_UserMenu_About_Content", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Settings.
        /// </summary>
        public static string Home_UserMenu_AppSetting_Content {
            get {
                return ResourceManager.GetString("Home_UserMenu_AppSetting_Content", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à See what&apos;s changed in this version.
        /// </summary>
        public static string Home_UserMenu_ChangeLog_Content {
            get {
                return ResourceManager.GetString("Home_UserMenu_ChangeLog_Content", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Changelog.
        /// </summary>
        public static string Home_UserMenu_ChangeLog_Label {
            get {
                return ResourceManager.GetString("Home_UserMenu_ChangeLog_Label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Movies.
        /// </summary>
        public static string Home_UserMenu_Movies {
            get {
                return ResourceManager.GetString("Home_UserMenu_Movies", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Unlock all features.
        /// </summary>
        public static string Home_UserMenu_PriceDrop_Content {
            get {
                return ResourceManager.GetString("Home_UserMenu_PriceDrop_Content", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Refresh.
        /// </summary>
        public static string Home_UserMenu_Refresh_Content {
            get {
                return ResourceManager.GetString("Home_UserMenu_Refresh_Content", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Remove ads.
        /// </summary>
        public static string Home_UserMenu_RemoveAds_Content {
            get {
                return ResourceManager.GetString("Home_UserMenu_RemoveAds_Content", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Donation.
        /// </summary>
        public static string Home_UserMenu_SayThankYou_Content {
            get {
                return ResourceManager.GetString("Home_UserMenu_SayThankYou_Content", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Shows.
        /// </summary>
        public static string Home_UserMenu_Shows {
            get {
                return ResourceManager.GetString("Home_UserMenu_Shows", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sign out.
        /// </summary>
        public static string Home_UserMenu_Signout_Content {
            get {
                return ResourceManager.GetString("Home_UserMenu_Signout_Content", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à of which {0} are caught up.
        /// </summary>
        public static string Home_UserStats_Code_AllSeenShowCountSuffixLabelPlural {
            get {
                return ResourceManager.GetString("Home_UserStats_Code_AllSeenShowCountSuffixLabelPlural", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à of which {0} is caught up.
        /// </summary>
        public static string Home_UserStats_Code_AllSeenShowCountSuffixLabelSingular {
            get {
                return ResourceManager.GetString("Home_UserStats_Code_AllSeenShowCountSuffixLabelSingular", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à of which {0} are not yet fully watched.
        /// </summary>
        public static string Home_UserStats_Code_NotAllSeenShowCountSuffixLabelPlural {
            get {
                return ResourceManager.GetString("Home_UserStats_Code_NotAllSeenShowCountSuffixLabelPlural", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à of which {0} is not yet fully watched.
        /// </summary>
        public static string Home_UserStats_Code_NotAllSeenShowCountSuffixLabelSingular {
            get {
                return ResourceManager.GetString("Home_UserStats_Code_NotAllSeenShowCountSuffixLabelSingular", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à No estimated time spent on your.
        /// </summary>
        public static string Home_UserStats_Code_NoTimeSpent {
            get {
                return ResourceManager.GetString("Home_UserStats_Code_NoTimeSpent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0}% of episodes of that show still need to be watched.
        /// </summary>
        public static string Home_UserStats_Code_PercentEpToWatchFormat {
            get {
                return ResourceManager.GetString("Home_UserStats_Code_PercentEpToWatchFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à of the episodes of that show has been watched.
        /// </summary>
        public static string Home_UserStats_Code_PercentEpWatchedFormat {
            get {
                return ResourceManager.GetString("Home_UserStats_Code_PercentEpWatchedFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0} shows.
        /// </summary>
        public static string Home_UserStats_Code_TotalShowCountSuffixLabelPlural {
            get {
                return ResourceManager.GetString("Home_UserStats_Code_TotalShowCountSuffixLabelPlural", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0} show.
        /// </summary>
        public static string Home_UserStats_Code_TotalShowCountSuffixLabelSingular {
            get {
                return ResourceManager.GetString("Home_UserStats_Code_TotalShowCountSuffixLabelSingular", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0} episodes still to see.
        /// </summary>
        public static string Home_UserStats_Code_ToWatchEpisodeLabelPlural {
            get {
                return ResourceManager.GetString("Home_UserStats_Code_ToWatchEpisodeLabelPlural", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0} episode still to see.
        /// </summary>
        public static string Home_UserStats_Code_ToWatchEpisodeLabelSingle {
            get {
                return ResourceManager.GetString("Home_UserStats_Code_ToWatchEpisodeLabelSingle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0} have been watched.
        /// </summary>
        public static string Home_UserStats_Code_WatchedEpisodeLabelPlural {
            get {
                return ResourceManager.GetString("Home_UserStats_Code_WatchedEpisodeLabelPlural", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0} has been watched.
        /// </summary>
        public static string Home_UserStats_Code_WatchedEpisodeLabelSingle {
            get {
                return ResourceManager.GetString("Home_UserStats_Code_WatchedEpisodeLabelSingle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Your statistics will appear once your history is not empty..
        /// </summary>
        public static string Home_UserStats_EmptyPlaceHolder_Text {
            get {
                return ResourceManager.GetString("Home_UserStats_EmptyPlaceHolder_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Your friend stats.
        /// </summary>
        public static string Home_UserStats_FriendsStatsHeader {
            get {
                return ResourceManager.GetString("Home_UserStats_FriendsStatsHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Your favorites genres.
        /// </summary>
        public static string Home_UserStats_Genres_GroupHeader_Text {
            get {
                return ResourceManager.GetString("Home_UserStats_Genres_GroupHeader_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Last month watchlist.
        /// </summary>
        public static string Home_UserStats_LastMonth_GroupHeader_Text {
            get {
                return ResourceManager.GetString("Home_UserStats_LastMonth_GroupHeader_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Nothing have been watched last month..
        /// </summary>
        public static string Home_UserStats_LastMonthEmpty_Text {
            get {
                return ResourceManager.GetString("Home_UserStats_LastMonthEmpty_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Last month favorite show.
        /// </summary>
        public static string Home_UserStats_LastMonthTopShow_GroupHeader_Text {
            get {
                return ResourceManager.GetString("Home_UserStats_LastMonthTopShow_GroupHeader_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Your most watched TV networks.
        /// </summary>
        public static string Home_UserStats_Networks_GroupHeader_Text {
            get {
                return ResourceManager.GetString("Home_UserStats_Networks_GroupHeader_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Stats.
        /// </summary>
        public static string Home_UserStats_PanelTitle_Header {
            get {
                return ResourceManager.GetString("Home_UserStats_PanelTitle_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Your progression.
        /// </summary>
        public static string Home_UserStats_Progression_GroupHeader_Text {
            get {
                return ResourceManager.GetString("Home_UserStats_Progression_GroupHeader_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Favorite show.
        /// </summary>
        public static string Home_UserStats_TopShow_GroupHeader_Text {
            get {
                return ResourceManager.GetString("Home_UserStats_TopShow_GroupHeader_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à For all episodes still to watch for {0} you will spent {1}.
        /// </summary>
        public static string Home_UserStats_WatchTime_EpLeftToSeeIn_Text {
            get {
                return ResourceManager.GetString("Home_UserStats_WatchTime_EpLeftToSeeIn_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Spent for episodes in recent official streaming websites for TV channels represents {0}.
        /// </summary>
        public static string Home_UserStats_WatchTime_EpSeenIn_Text {
            get {
                return ResourceManager.GetString("Home_UserStats_WatchTime_EpSeenIn_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à You still have to watch {0} episode(s) for show name not started, it represents {1}.
        /// </summary>
        public static string Home_UserStats_WatchTime_ShowNotStartedEpLeftToSeeIn_Text {
            get {
                return ResourceManager.GetString("Home_UserStats_WatchTime_ShowNotStartedEpLeftToSeeIn_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Bottom.
        /// </summary>
        public static string HomeNavigationSystem_Bottom {
            get {
                return ResourceManager.GetString("HomeNavigationSystem_Bottom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Responsive.
        /// </summary>
        public static string HomeNavigationSystem_Responsive {
            get {
                return ResourceManager.GetString("HomeNavigationSystem_Responsive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Responsive header.
        /// </summary>
        public static string HomeNavigationSystem_Responsive_Header {
            get {
                return ResourceManager.GetString("HomeNavigationSystem_Responsive_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Top.
        /// </summary>
        public static string HomeNavigationSystem_Top {
            get {
                return ResourceManager.GetString("HomeNavigationSystem_Top", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Set as seen.
        /// </summary>
        public static string HomeSwiped_SetAsSeen_Content {
            get {
                return ResourceManager.GetString("HomeSwiped_SetAsSeen_Content", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Import.
        /// </summary>
        public static string Import_ActionButton_Content {
            get {
                return ResourceManager.GetString("Import_ActionButton_Content", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Incoming S4W backup file received. Please wait for it to be imported entirely..
        /// </summary>
        public static string Import_Code_BackupRetrieved {
            get {
                return ResourceManager.GetString("Import_Code_BackupRetrieved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sorry but the backup cannot be decrypted. Please try to do a full synchronization..
        /// </summary>
        public static string Import_Code_CannotDecryptBackup {
            get {
                return ResourceManager.GetString("Import_Code_CannotDecryptBackup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Thanks for your support!.
        /// </summary>
        public static string InAppPurchasePayment_Thanks_Message {
            get {
                return ResourceManager.GetString("InAppPurchasePayment_Thanks_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Thanks for your support, your payment is pending but must be validated..
        /// </summary>
        public static string InAppPurchasePaymentPending_Message {
            get {
                return ResourceManager.GetString("InAppPurchasePaymentPending_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à In {0} days.
        /// </summary>
        public static string Incoming_InXDayPlural {
            get {
                return ResourceManager.GetString("Incoming_InXDayPlural", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à In {0} day.
        /// </summary>
        public static string Incoming_InXDaySingle {
            get {
                return ResourceManager.GetString("Incoming_InXDaySingle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Description.
        /// </summary>
        public static string List_DescriptionField_PlaceholderText {
            get {
                return ResourceManager.GetString("List_DescriptionField_PlaceholderText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Name.
        /// </summary>
        public static string List_NameField_PlaceholderText {
            get {
                return ResourceManager.GetString("List_NameField_PlaceholderText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Alphabetically.
        /// </summary>
        public static string ListContent_SortChoice_SortOption_Alphabetic {
            get {
                return ResourceManager.GetString("ListContent_SortChoice_SortOption_Alphabetic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Alphabetically reverse.
        /// </summary>
        public static string ListContent_SortChoice_SortOption_AlphabeticReverse {
            get {
                return ResourceManager.GetString("ListContent_SortChoice_SortOption_AlphabeticReverse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Date added.
        /// </summary>
        public static string ListContent_SortChoice_SortOption_ListedAt {
            get {
                return ResourceManager.GetString("ListContent_SortChoice_SortOption_ListedAt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Date added reverse.
        /// </summary>
        public static string ListContent_SortChoice_SortOption_ListedAtReverse {
            get {
                return ResourceManager.GetString("ListContent_SortChoice_SortOption_ListedAtReverse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à By rank.
        /// </summary>
        public static string ListContent_SortChoice_SortOption_Rank {
            get {
                return ResourceManager.GetString("ListContent_SortChoice_SortOption_Rank", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à By reverse rank.
        /// </summary>
        public static string ListContent_SortChoice_SortOption_RankReverse {
            get {
                return ResourceManager.GetString("ListContent_SortChoice_SortOption_RankReverse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à By release year.
        /// </summary>
        public static string ListContent_SortChoice_SortOption_Year {
            get {
                return ResourceManager.GetString("ListContent_SortChoice_SortOption_Year", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à By release year reverse.
        /// </summary>
        public static string ListContent_SortChoice_SortOption_YearReverse {
            get {
                return ResourceManager.GetString("ListContent_SortChoice_SortOption_YearReverse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Name, your list need a name (it can be different from yours).
        /// </summary>
        public static string ListCreation_NameMandatoryToast {
            get {
                return ResourceManager.GetString("ListCreation_NameMandatoryToast", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Nothing to show.
        /// </summary>
        public static string LiveTile_Code_NoShowHere {
            get {
                return ResourceManager.GetString("LiveTile_Code_NoShowHere", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Add a personal note.
        /// </summary>
        public static string MediaItem_AskPersonalNoteTitle {
            get {
                return ResourceManager.GetString("MediaItem_AskPersonalNoteTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Do not show this item ever again..
        /// </summary>
        public static string MediaItem_DoNotRecommendThisAnymore {
            get {
                return ResourceManager.GetString("MediaItem_DoNotRecommendThisAnymore", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Your personal note.
        /// </summary>
        public static string MediaItem_PersonalNoteHeader {
            get {
                return ResourceManager.GetString("MediaItem_PersonalNoteHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Your personal note.
        /// </summary>
        public static string MediaItem_PersonalNoteMenuItem {
            get {
                return ResourceManager.GetString("MediaItem_PersonalNoteMenuItem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Your rating: {0}.
        /// </summary>
        public static string MediaItem_YourRatingFormat {
            get {
                return ResourceManager.GetString("MediaItem_YourRatingFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à View collection.
        /// </summary>
        public static string MediaItemDetails_AppBar_BackHome_Label {
            get {
                return ResourceManager.GetString("MediaItemDetails_AppBar_BackHome_Label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Loading comments.
        /// </summary>
        public static string MediaItemDetails_Comments_Code_LoadingComments {
            get {
                return ResourceManager.GetString("MediaItemDetails_Comments_Code_LoadingComments", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0} comments.
        /// </summary>
        public static string MediaItemDetails_Comments_Code_TotalCommentsNumberLabelPlural {
            get {
                return ResourceManager.GetString("MediaItemDetails_Comments_Code_TotalCommentsNumberLabelPlural", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0} comment.
        /// </summary>
        public static string MediaItemDetails_Comments_Code_TotalCommentsNumberLabelSingle {
            get {
                return ResourceManager.GetString("MediaItemDetails_Comments_Code_TotalCommentsNumberLabelSingle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Horizontal image.
        /// </summary>
        public static string MediaItemDetails_DisplayPoster {
            get {
                return ResourceManager.GetString("MediaItemDetails_DisplayPoster", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Reload news.
        /// </summary>
        public static string MediaItemDetails_News_Reload_Content {
            get {
                return ResourceManager.GetString("MediaItemDetails_News_Reload_Content", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Certification.
        /// </summary>
        public static string MediaItemDetails_ShowInfo_CertificationHeader {
            get {
                return ResourceManager.GetString("MediaItemDetails_ShowInfo_CertificationHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0} shows.
        /// </summary>
        public static string Menu_ShowNumberPlural {
            get {
                return ResourceManager.GetString("Menu_ShowNumberPlural", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0} show.
        /// </summary>
        public static string Menu_ShowNumberSingle {
            get {
                return ResourceManager.GetString("Menu_ShowNumberSingle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Check-in.
        /// </summary>
        public static string Movie_Checkin_Label {
            get {
                return ResourceManager.GetString("Movie_Checkin_Label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Add to a list.
        /// </summary>
        public static string Movie_List_AddToAList_Label {
            get {
                return ResourceManager.GetString("Movie_List_AddToAList_Label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Recommend this item.
        /// </summary>
        public static string Movie_RecommendThis {
            get {
                return ResourceManager.GetString("Movie_RecommendThis", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Unrecommend this item.
        /// </summary>
        public static string Movie_UnrecommendThis {
            get {
                return ResourceManager.GetString("Movie_UnrecommendThis", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Already collected.
        /// </summary>
        public static string MovieDetails_Add_Where_Collected {
            get {
                return ResourceManager.GetString("MovieDetails_Add_Where_Collected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Where do you want to add it?.
        /// </summary>
        public static string MovieDetails_Add_Where_Title {
            get {
                return ResourceManager.GetString("MovieDetails_Add_Where_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Already watched.
        /// </summary>
        public static string MovieDetails_Add_Where_Watched {
            get {
                return ResourceManager.GetString("MovieDetails_Add_Where_Watched", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Already watchlisted.
        /// </summary>
        public static string MovieDetails_Add_Where_Watchlist {
            get {
                return ResourceManager.GetString("MovieDetails_Add_Where_Watchlist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Add.
        /// </summary>
        public static string MovieDetails_AppBar_Add_Label {
            get {
                return ResourceManager.GetString("MovieDetails_AppBar_Add_Label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Remove.
        /// </summary>
        public static string MovieDetails_AppBar_Remove_Label {
            get {
                return ResourceManager.GetString("MovieDetails_AppBar_Remove_Label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0} from whereever you decide to remove it?.
        /// </summary>
        public static string MovieDetails_AskRemovingContent {
            get {
                return ResourceManager.GetString("MovieDetails_AskRemovingContent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Confirmation.
        /// </summary>
        public static string MovieDetails_AskRemovingTitle {
            get {
                return ResourceManager.GetString("MovieDetails_AskRemovingTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Check out this movie &quot;{0}&quot;.
        /// </summary>
        public static string MovieDetails_Code_Share_CheckOutThisMovieFormat {
            get {
                return ResourceManager.GetString("MovieDetails_Code_Share_CheckOutThisMovieFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Discovered with TVShow Time S4W (no ads, easy to use).
        /// </summary>
        public static string MovieDetails_Code_Share_DiscoveredWith {
            get {
                return ResourceManager.GetString("MovieDetails_Code_Share_DiscoveredWith", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Comments.
        /// </summary>
        public static string MovieDetails_Comments_PanelTitle_Header {
            get {
                return ResourceManager.GetString("MovieDetails_Comments_PanelTitle_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Budget.
        /// </summary>
        public static string MovieDetails_Info_BudgetHeader_Text {
            get {
                return ResourceManager.GetString("MovieDetails_Info_BudgetHeader_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Directors.
        /// </summary>
        public static string MovieDetails_Info_Director_Plural {
            get {
                return ResourceManager.GetString("MovieDetails_Info_Director_Plural", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Director.
        /// </summary>
        public static string MovieDetails_Info_Director_Single {
            get {
                return ResourceManager.GetString("MovieDetails_Info_Director_Single", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Info.
        /// </summary>
        public static string MovieDetails_Info_PanelHeader_Header {
            get {
                return ResourceManager.GetString("MovieDetails_Info_PanelHeader_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Add to your collection.
        /// </summary>
        public static string MovieDetails_Menu_AddToCollection {
            get {
                return ResourceManager.GetString("MovieDetails_Menu_AddToCollection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Add to your MIROVIA collection.
        /// </summary>
        public static string MovieDetails_Menu_AddToMIROVIA {
            get {
                return ResourceManager.GetString("MovieDetails_Menu_AddToMIROVIA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Add to your watchlist.
        /// </summary>
        public static string MovieDetails_Menu_AddToWatchlist {
            get {
                return ResourceManager.GetString("MovieDetails_Menu_AddToWatchlist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Remove from your collection.
        /// </summary>
        public static string MovieDetails_Menu_RemoveFromCollection {
            get {
                return ResourceManager.GetString("MovieDetails_Menu_RemoveFromCollection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Remove from your MIROVIA collection.
        /// </summary>
        public static string MovieDetails_Menu_RemoveFromMIROVIA {
            get {
                return ResourceManager.GetString("MovieDetails_Menu_RemoveFromMIROVIA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Remove from your watchlist.
        /// </summary>
        public static string MovieDetails_Menu_RemoveFromWatchlist {
            get {
                return ResourceManager.GetString("MovieDetails_Menu_RemoveFromWatchlist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Set as not seen.
        /// </summary>
        public static string MovieDetails_Menu_SetAsNotSeen {
            get {
                return ResourceManager.GetString("MovieDetails_Menu_SetAsNotSeen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Set as seen.
        /// </summary>
        public static string MovieDetails_Menu_SetAsSeen {
            get {
                return ResourceManager.GetString("MovieDetails_Menu_SetAsSeen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Set as seen again.
        /// </summary>
        public static string MovieDetails_Menu_SetAsSeenAgain {
            get {
                return ResourceManager.GetString("MovieDetails_Menu_SetAsSeenAgain", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Share.
        /// </summary>
        public static string MovieDetails_Menu_Share {
            get {
                return ResourceManager.GetString("MovieDetails_Menu_Share", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Release year:.
        /// </summary>
        public static string MovieDetails_MovieInfo_FirstYear_Text {
            get {
                return ResourceManager.GetString("MovieDetails_MovieInfo_FirstYear_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Open movie&apos;s homepage.
        /// </summary>
        public static string MovieDetails_OpenHomePage {
            get {
                return ResourceManager.GetString("MovieDetails_OpenHomePage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Release date.
        /// </summary>
        public static string MovieDetails_ReleaseDateHeader {
            get {
                return ResourceManager.GetString("MovieDetails_ReleaseDateHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Runtime: {0}.
        /// </summary>
        public static string MovieDetails_Runtime_Text {
            get {
                return ResourceManager.GetString("MovieDetails_Runtime_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Similiar.
        /// </summary>
        public static string MovieDetails_Similar_PanelHeader_Header {
            get {
                return ResourceManager.GetString("MovieDetails_Similar_PanelHeader_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Cannot update recommendation hide status : {0}.
        /// </summary>
        public static string MovieInfo_ErrorWhenHidingRecommendation {
            get {
                return ResourceManager.GetString("MovieInfo_ErrorWhenHidingRecommendation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Collected at: {0}.
        /// </summary>
        public static string MovieInList_CollectedAtFormat {
            get {
                return ResourceManager.GetString("MovieInList_CollectedAtFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Release date: {0}.
        /// </summary>
        public static string MovieInList_ReleaseAtFormat {
            get {
                return ResourceManager.GetString("MovieInList_ReleaseAtFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Watched at: {0}.
        /// </summary>
        public static string MovieInList_WatchedAtFormat {
            get {
                return ResourceManager.GetString("MovieInList_WatchedAtFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Watchlisted at: {0}.
        /// </summary>
        public static string MovieInList_WatchlistedAtFormat {
            get {
                return ResourceManager.GetString("MovieInList_WatchlistedAtFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à: {0} movies.
        /// </summary>
        public static string MovieList_NumberOfElementPlural {
            get {
                return ResourceManager.GetString("MovieList_NumberOfElementPlural", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0} movie.
        /// </summary>
        public static string MovieList_NumberOfElementSingle {
            get {
                return ResourceManager.GetString("MovieList_NumberOfElementSingle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Collected.
        /// </summary>
        public static string MoviesLists_PanelHeader_Collected {
            get {
                return ResourceManager.GetString("MoviesLists_PanelHeader_Collected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Movies to rate.
        /// </summary>
        public static string MoviesLists_PanelHeader_MoviesToRate {
            get {
                return ResourceManager.GetString("MoviesLists_PanelHeader_MoviesToRate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Watched.
        /// </summary>
        public static string MoviesLists_PanelHeader_Watched {
            get {
                return ResourceManager.GetString("MoviesLists_PanelHeader_Watched", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Watchlist.
        /// </summary>
        public static string MoviesLists_PanelHeader_Watchlist {
            get {
                return ResourceManager.GetString("MoviesLists_PanelHeader_Watchlist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à From most recently seen.
        /// </summary>
        public static string MoviesLists_SortChoice_SortOption_ActionTime {
            get {
                return ResourceManager.GetString("MoviesLists_SortChoice_SortOption_ActionTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à From less recently seen.
        /// </summary>
        public static string MoviesLists_SortChoice_SortOption_ActionTimeReverse {
            get {
                return ResourceManager.GetString("MoviesLists_SortChoice_SortOption_ActionTimeReverse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Alphabetical.
        /// </summary>
        public static string MoviesLists_SortChoice_SortOption_Alphabetic {
            get {
                return ResourceManager.GetString("MoviesLists_SortChoice_SortOption_Alphabetic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Alphabetical reverse.
        /// </summary>
        public static string MoviesLists_SortChoice_SortOption_AlphabeticReverse {
            get {
                return ResourceManager.GetString("MoviesLists_SortChoice_SortOption_AlphabeticReverse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à From newest.
        /// </summary>
        public static string MoviesLists_SortChoice_SortOption_ReleaseDate {
            get {
                return ResourceManager.GetString("MoviesLists_SortChoice_SortOption_ReleaseDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à From oldest.
        /// </summary>
        public static string MoviesLists_SortChoice_SortOption_ReleaseDateReverse {
            get {
                return ResourceManager.GetString("MoviesLists_SortChoice_SortOption_ReleaseDateReverse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sort:.
        /// </summary>
        public static string MoviesLists_SortChoice_Title {
            get {
                return ResourceManager.GetString("MoviesLists_SortChoice_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Personal recommandations I hide from main lists (eg: Popular)..
        /// </summary>
        public static string MyRecommendations_Description {
            get {
                return ResourceManager.GetString("MyRecommendations_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Recommendations ignored.
        /// </summary>
        public static string MyRecommendations_Name {
            get {
                return ResourceManager.GetString("MyRecommendations_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à About.
        /// </summary>
        public static string NewVersion_Title {
            get {
                return ResourceManager.GetString("NewVersion_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Which style?.
        /// </summary>
        public static string Notifications_Settings_WhichStyleHeader {
            get {
                return ResourceManager.GetString("Notifications_Settings_WhichStyleHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Android.
        /// </summary>
        public static string Notifications_Style_Android {
            get {
                return ResourceManager.GetString("Notifications_Style_Android", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Enhanced.
        /// </summary>
        public static string Notifications_Style_Enhanced {
            get {
                return ResourceManager.GetString("Notifications_Style_Enhanced", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Notifications test.
        /// </summary>
        public static string Notifications_Style_TestButton {
            get {
                return ResourceManager.GetString("Notifications_Style_TestButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Collected at {0}{1}On {2}.
        /// </summary>
        public static string PastEpisode_Collected_Text {
            get {
                return ResourceManager.GetString("PastEpisode_Collected_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Seen at {0}{1}On {2}.
        /// </summary>
        public static string PastEpisode_Seen_Text {
            get {
                return ResourceManager.GetString("PastEpisode_Seen_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Already in collection.
        /// </summary>
        public static string People_AlreadyInYourCollection {
            get {
                return ResourceManager.GetString("People_AlreadyInYourCollection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Acting as {0}.
        /// </summary>
        public static string People_Code_ActingAsFormat {
            get {
                return ResourceManager.GetString("People_Code_ActingAsFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0} episodes.
        /// </summary>
        public static string People_Code_ActingInXEpisodePlural {
            get {
                return ResourceManager.GetString("People_Code_ActingInXEpisodePlural", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0} episode.
        /// </summary>
        public static string People_Code_ActingInXEpisodeSingle {
            get {
                return ResourceManager.GetString("People_Code_ActingInXEpisodeSingle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0} movies.
        /// </summary>
        public static string People_Code_ActingInXMoviesPlural {
            get {
                return ResourceManager.GetString("People_Code_ActingInXMoviesPlural", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0} movie.
        /// </summary>
        public static string People_Code_ActingInXMoviesSingle {
            get {
                return ResourceManager.GetString("People_Code_ActingInXMoviesSingle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0} shows.
        /// </summary>
        public static string People_Code_ActingInXShowsPlural {
            get {
                return ResourceManager.GetString("People_Code_ActingInXShowsPlural", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0} show.
        /// </summary>
        public static string People_Code_ActingInXShowsSingle {
            get {
                return ResourceManager.GetString("People_Code_ActingInXShowsSingle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0} roles as cast.
        /// </summary>
        public static string People_Code_AsCastNumberPlural {
            get {
                return ResourceManager.GetString("People_Code_AsCastNumberPlural", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0} roles as cast.
        /// </summary>
        public static string People_Code_AsCastNumberSingle {
            get {
                return ResourceManager.GetString("People_Code_AsCastNumberSingle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0} roles as crew.
        /// </summary>
        public static string People_Code_AsCrewNumberPlural {
            get {
                return ResourceManager.GetString("People_Code_AsCrewNumberPlural", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0} roles as crew.
        /// </summary>
        public static string People_Code_AsCrewNumberSingle {
            get {
                return ResourceManager.GetString("People_Code_AsCrewNumberSingle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Involved in {0} movies.
        /// </summary>
        public static string People_Code_CrewingInXMoviesPlural {
            get {
                return ResourceManager.GetString("People_Code_CrewingInXMoviesPlural", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Involved in {0} movie.
        /// </summary>
        public static string People_Code_CrewingInXMoviesSingle {
            get {
                return ResourceManager.GetString("People_Code_CrewingInXMoviesSingle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Involved in {0} shows.
        /// </summary>
        public static string People_Code_CrewingInXShowsPlural {
            get {
                return ResourceManager.GetString("People_Code_CrewingInXShowsPlural", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Involved in {0} show.
        /// </summary>
        public static string People_Code_CrewingInXShowsSingle {
            get {
                return ResourceManager.GetString("People_Code_CrewingInXShowsSingle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Biograpy is empty..
        /// </summary>
        public static string People_Code_EmptyBiography {
            get {
                return ResourceManager.GetString("People_Code_EmptyBiography", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Not yet available.
        /// </summary>
        public static string People_Code_NotYetAvailable {
            get {
                return ResourceManager.GetString("People_Code_NotYetAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Number of show.
        /// </summary>
        public static string People_Code_TopShowsPlural {
            get {
                return ResourceManager.GetString("People_Code_TopShowsPlural", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Number of show.
        /// </summary>
        public static string People_Code_TopShowsSingle {
            get {
                return ResourceManager.GetString("People_Code_TopShowsSingle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à No involvement data.
        /// </summary>
        public static string People_EmptyCredit_Text {
            get {
                return ResourceManager.GetString("People_EmptyCredit_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à No movies data to display.
        /// </summary>
        public static string People_EmptyMovie_Text {
            get {
                return ResourceManager.GetString("People_EmptyMovie_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à No shows data to display.
        /// </summary>
        public static string People_EmptyShow_Text {
            get {
                return ResourceManager.GetString("People_EmptyShow_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Error while getting information from trakt.
        /// </summary>
        public static string People_ErrorWhenLoading_Text {
            get {
                return ResourceManager.GetString("People_ErrorWhenLoading_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Try again?.
        /// </summary>
        public static string People_ErrorWhenLoadingTryAgain_Text {
            get {
                return ResourceManager.GetString("People_ErrorWhenLoadingTryAgain_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Info.
        /// </summary>
        public static string People_PivotHeader_Info_Header {
            get {
                return ResourceManager.GetString("People_PivotHeader_Info_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Movies.
        /// </summary>
        public static string People_PivotHeader_Movies_Header {
            get {
                return ResourceManager.GetString("People_PivotHeader_Movies_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Shows.
        /// </summary>
        public static string People_PivotHeader_Shows_Header {
            get {
                return ResourceManager.GetString("People_PivotHeader_Shows_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Every time I had to update the UI to handle the next donation or to fix a billing problem for someone, I was thinking it is not worth it. I see people happy to have this UI in their hands and that’s really nice. Do you think it’s also worth it?.
        /// </summary>
        public static string PriceDrop_BigExplanation_Text {
            get {
                return ResourceManager.GetString("PriceDrop_BigExplanation_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Support me.
        /// </summary>
        public static string PriceDrop_GoToDonationPage_Content {
            get {
                return ResourceManager.GetString("PriceDrop_GoToDonationPage_Content", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à I get it.
        /// </summary>
        public static string PriceDrop_IGetIt_Content {
            get {
                return ResourceManager.GetString("PriceDrop_IGetIt_Content", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Because of poor support, app will be price back to free soon. Please take advantage of it now or you will pay more later.
        ///.
        /// </summary>
        public static string PriceDrop_SmallExplanation_Text {
            get {
                return ResourceManager.GetString("PriceDrop_SmallExplanation_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Unlock now.
        /// </summary>
        public static string PriceDrop_Title_Text {
            get {
                return ResourceManager.GetString("PriceDrop_Title_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Set as not seen doing, exit the current page to finish.
        /// </summary>
        public static string ProcessItemsToBeSetAsSeen_CantBeDoneNow {
            get {
                return ResourceManager.GetString("ProcessItemsToBeSetAsSeen_CantBeDoneNow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Share your rating with your friends.
        /// </summary>
        public static string RateAMovie_ActionButton_Content {
            get {
                return ResourceManager.GetString("RateAMovie_ActionButton_Content", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rate {0}.
        /// </summary>
        public static string RateAMovie_Title_Text {
            get {
                return ResourceManager.GetString("RateAMovie_Title_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Share your rating with your friends.
        /// </summary>
        public static string RateAnEpisode_ActionButton_Content {
            get {
                return ResourceManager.GetString("RateAnEpisode_ActionButton_Content", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rate {0}.
        /// </summary>
        public static string RateAnEpisode_Title_Text {
            get {
                return ResourceManager.GetString("RateAnEpisode_Title_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Share your rating with your friends.
        /// </summary>
        public static string RateASeason_ActionButton_Content {
            get {
                return ResourceManager.GetString("RateASeason_ActionButton_Content", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rate {0}.
        /// </summary>
        public static string RateASeason_Title_Text {
            get {
                return ResourceManager.GetString("RateASeason_Title_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Share your rating with your friends.
        /// </summary>
        public static string RateAShow_ActionButton_Content {
            get {
                return ResourceManager.GetString("RateAShow_ActionButton_Content", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rate {0}.
        /// </summary>
        public static string RateAShow_Title_Text {
            get {
                return ResourceManager.GetString("RateAShow_Title_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Cannot update episode rating : {0}.
        /// </summary>
        public static string RateEpisode_Code_Error {
            get {
                return ResourceManager.GetString("RateEpisode_Code_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à A feedback on MIROVIA S4W for WP8.
        /// </summary>
        public static string RateMe_Code_MailSubjectFormat {
            get {
                return ResourceManager.GetString("RateMe_Code_MailSubjectFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Do you like the app?.
        /// </summary>
        public static string RateMe_Content_Text {
            get {
                return ResourceManager.GetString("RateMe_Content_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à No.
        /// </summary>
        public static string RateMe_DisLike_Text {
            get {
                return ResourceManager.GetString("RateMe_DisLike_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Remind me later.
        /// </summary>
        public static string RateMe_Later_Content {
            get {
                return ResourceManager.GetString("RateMe_Later_Content", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Yes.
        /// </summary>
        public static string RateMe_Like_Text {
            get {
                return ResourceManager.GetString("RateMe_Like_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Never ask me again.
        /// </summary>
        public static string RateMe_NeverAskMeAgain_Content {
            get {
                return ResourceManager.GetString("RateMe_NeverAskMeAgain_Content", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Voting.
        /// </summary>
        public static string RateMe_Title_Text {
            get {
                return ResourceManager.GetString("RateMe_Title_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Your feeback is used to improve this app.
        ///
        ///Send me an email.
        /// </summary>
        public static string RateMeToast_Code_Content_Text {
            get {
                return ResourceManager.GetString("RateMeToast_Code_Content_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Thanks!.
        /// </summary>
        public static string RateMeToast_Code_Title_Text {
            get {
                return ResourceManager.GetString("RateMeToast_Code_Title_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Cannot update show rating, please resync.
        /// </summary>
        public static string RateShow_Code_Error {
            get {
                return ResourceManager.GetString("RateShow_Code_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Weak.
        /// </summary>
        public static string Rating_ValueDescription_1 {
            get {
                return ResourceManager.GetString("Rating_ValueDescription_1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Totally blaster.
        /// </summary>
        public static string Rating_ValueDescription_10 {
            get {
                return ResourceManager.GetString("Rating_ValueDescription_10", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Very bad.
        /// </summary>
        public static string Rating_ValueDescription_2 {
            get {
                return ResourceManager.GetString("Rating_ValueDescription_2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Bad.
        /// </summary>
        public static string Rating_ValueDescription_3 {
            get {
                return ResourceManager.GetString("Rating_ValueDescription_3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Average.
        /// </summary>
        public static string Rating_ValueDescription_4 {
            get {
                return ResourceManager.GetString("Rating_ValueDescription_4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ok.
        /// </summary>
        public static string Rating_ValueDescription_5 {
            get {
                return ResourceManager.GetString("Rating_ValueDescription_5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Enjoyable.
        /// </summary>
        public static string Rating_ValueDescription_6 {
            get {
                return ResourceManager.GetString("Rating_ValueDescription_6", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Unmissable.
        /// </summary>
        public static string Rating_ValueDescription_7 {
            get {
                return ResourceManager.GetString("Rating_ValueDescription_7", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à I suggest it.
        /// </summary>
        public static string Rating_ValueDescription_8 {
            get {
                return ResourceManager.GetString("Rating_ValueDescription_8", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Awesome.
        /// </summary>
        public static string Rating_ValueDescription_9 {
            get {
                return ResourceManager.GetString("Rating_ValueDescription_9", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Back to start.
        /// </summary>
        public static string Recommendations_BackToStart {
            get {
                return ResourceManager.GetString("Recommendations_BackToStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à This item and all related recommendations will be removed very soon from your recommendations..
        /// </summary>
        public static string Recommendations_HidingRecommendation {
            get {
                return ResourceManager.GetString("Recommendations_HidingRecommendation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Next.
        /// </summary>
        public static string Recommendations_NextItem {
            get {
                return ResourceManager.GetString("Recommendations_NextItem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Switch to movies.
        /// </summary>
        public static string Recommendations_SwitchToMovies {
            get {
                return ResourceManager.GetString("Recommendations_SwitchToMovies", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Switch to shows.
        /// </summary>
        public static string Recommendations_SwitchToShows {
            get {
                return ResourceManager.GetString("Recommendations_SwitchToShows", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Restoration before import process of your MIROVIA Backup file has been done.
        ///
        ///Error message to send to dev: {0}.
        /// </summary>
        public static string Restore_CompleteToast {
            get {
                return ResourceManager.GetString("Restore_CompleteToast", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à File received. You can now safely close this page; your restoration will continue in background..
        /// </summary>
        public static string Restore_FileReceivedToast {
            get {
                return ResourceManager.GetString("Restore_FileReceivedToast", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Select your MIROVIA Backup file.
        /// </summary>
        public static string RestoreSettings_ChooserTitle {
            get {
                return ResourceManager.GetString("RestoreSettings_ChooserTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Adding media...wait a moment.
        /// </summary>
        public static string Search_AddingMediaItem_Text {
            get {
                return ResourceManager.GetString("Search_AddingMediaItem_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Cannot load other shows from Trakt..
        /// </summary>
        public static string Search_CannotLoadFromTrakt {
            get {
                return ResourceManager.GetString("Search_CannotLoadFromTrakt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Are you ready for new adventures? Once you add shows from the discover page you’ll see them appear here..
        /// </summary>
        public static string Search_EmptyPlaceholder_Text {
            get {
                return ResourceManager.GetString("Search_EmptyPlaceholder_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Already in your watchlist.
        /// </summary>
        public static string Search_GroupHeader_AlreayInYourCollection {
            get {
                return ResourceManager.GetString("Search_GroupHeader_AlreayInYourCollection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Results on Trakt.tv.
        /// </summary>
        public static string Search_GroupHeader_FoundOnTrakt {
            get {
                return ResourceManager.GetString("Search_GroupHeader_FoundOnTrakt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Search for more shows....
        /// </summary>
        public static string Search_PlaceHolder_Content {
            get {
                return ResourceManager.GetString("Search_PlaceHolder_Content", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à More than {0}*.
        /// </summary>
        public static string Search_Rating_MoreThanFormat {
            get {
                return ResourceManager.GetString("Search_Rating_MoreThanFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Eg: “Show Name”.
        /// </summary>
        public static string Search_Tutorial_Text {
            get {
                return ResourceManager.GetString("Search_Tutorial_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Do not open keyboard on page load.
        /// </summary>
        public static string SearchView_DoNotOpenKeyboardOnSearch {
            get {
                return ResourceManager.GetString("SearchView_DoNotOpenKeyboardOnSearch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à All genres.
        /// </summary>
        public static string SearchView_Genre_All {
            get {
                return ResourceManager.GetString("SearchView_Genre_All", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Choose a genre to see its most popular titles..
        /// </summary>
        public static string SearchView_GenreDialog_Message {
            get {
                return ResourceManager.GetString("SearchView_GenreDialog_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Genre.
        /// </summary>
        public static string SearchView_GenreDialog_Title {
            get {
                return ResourceManager.GetString("SearchView_GenreDialog_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Status changes.
        /// </summary>
        public static string ShowStatusChangesPageTitle {
            get {
                return ResourceManager.GetString("ShowStatusChangesPageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à The subscription ({0}) gives every option and removes the ads; it renews until you cancel it..
        /// </summary>
        public static string Donation_SubscriptionExplanation {
            get {
                return ResourceManager.GetString("Donation_SubscriptionExplanation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Search a movie and add it to your watchlist or your collection..
        /// </summary>
        public static string Home_Movie_EmptyPlaceHolder_AddAMovie_Content {
            get {
                return ResourceManager.GetString("Home_Movie_EmptyPlaceHolder_AddAMovie_Content", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Show my movies on the home screen.
        /// </summary>
        public static string Settings_DisplayMovieOnHomeScreenHeader_Text {
            get {
                return ResourceManager.GetString("Settings_DisplayMovieOnHomeScreenHeader_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Enable notifications.
        /// </summary>
        public static string Settings_EnableNotifications {
            get {
                return ResourceManager.GetString("Settings_EnableNotifications", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Don't send usage statistics and crash reports.
        /// </summary>
        public static string Settings_Data_DisableTelemetry_Text {
            get {
                return ResourceManager.GetString("Settings_Data_DisableTelemetry_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Show the ads.
        /// </summary>
        public static string Settings_Various_ForceAdsDisplay_Text {
            get {
                return ResourceManager.GetString("Settings_Various_ForceAdsDisplay_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Analytics.
        /// </summary>
        public static string Settings_AnalyticsHeader {
            get {
                return ResourceManager.GetString("Settings_AnalyticsHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Open keyboard on page load.
        /// </summary>
        public static string SearchView_OpenKeyboardOnSearch {
            get {
                return ResourceManager.GetString("SearchView_OpenKeyboardOnSearch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à All.
        /// </summary>
        public static string SearchView_Ratings_All {
            get {
                return ResourceManager.GetString("SearchView_Ratings_All", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à All years.
        /// </summary>
        public static string SearchView_Years_All {
            get {
                return ResourceManager.GetString("SearchView_Years_All", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ok.
        /// </summary>
        public static string SetAsSeenAtAGivenDate_Button_SetAsSeen {
            get {
                return ResourceManager.GetString("SetAsSeenAtAGivenDate_Button_SetAsSeen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ok.
        /// </summary>
        public static string SetAsSeenAtAGivenDate_Button_SetAsSeenShort {
            get {
                return ResourceManager.GetString("SetAsSeenAtAGivenDate_Button_SetAsSeenShort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à What do you want to do?.
        /// </summary>
        public static string SetAsSeenBehavior_WhatToDoQuestion {
            get {
                return ResourceManager.GetString("SetAsSeenBehavior_WhatToDoQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mark previous episodes as seen during Mark as seen.
        /// </summary>
        public static string Setting_Episodes_SetPreviousEpisodeAsSeenToo {
            get {
                return ResourceManager.GetString("Setting_Episodes_SetPreviousEpisodeAsSeenToo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à App..
        /// </summary>
        public static string Settings_AppSection_Text {
            get {
                return ResourceManager.GetString("Settings_AppSection_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Default.
        /// </summary>
        public static string Settings_AvailableGridModeItemsByRow_Default {
            get {
                return ResourceManager.GetString("Settings_AvailableGridModeItemsByRow_Default", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Wifi only.
        /// </summary>
        public static string Settings_BackgroundSync_WifiOnly {
            get {
                return ResourceManager.GetString("Settings_BackgroundSync_WifiOnly", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Background sync.
        /// </summary>
        public static string Settings_BackgroundSyncEnabled_Text {
            get {
                return ResourceManager.GetString("Settings_BackgroundSyncEnabled_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Every 12 hours.
        /// </summary>
        public static string Settings_BackgroundSyncFrequency_Code_12Hours {
            get {
                return ResourceManager.GetString("Settings_BackgroundSyncFrequency_Code_12Hours", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Every 24 hours.
        /// </summary>
        public static string Settings_BackgroundSyncFrequency_Code_24Hours {
            get {
                return ResourceManager.GetString("Settings_BackgroundSyncFrequency_Code_24Hours", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Every 2 hours.
        /// </summary>
        public static string Settings_BackgroundSyncFrequency_Code_2Hours {
            get {
                return ResourceManager.GetString("Settings_BackgroundSyncFrequency_Code_2Hours", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Every 30 minutes.
        /// </summary>
        public static string Settings_BackgroundSyncFrequency_Code_30Minutes {
            get {
                return ResourceManager.GetString("Settings_BackgroundSyncFrequency_Code_30Minutes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Every 4 hours.
        /// </summary>
        public static string Settings_BackgroundSyncFrequency_Code_4Hours {
            get {
                return ResourceManager.GetString("Settings_BackgroundSyncFrequency_Code_4Hours", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Every hour.
        /// </summary>
        public static string Settings_BackgroundSyncFrequency_Code_60Minutes {
            get {
                return ResourceManager.GetString("Settings_BackgroundSyncFrequency_Code_60Minutes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Every 6 hours.
        /// </summary>
        public static string Settings_BackgroundSyncFrequency_Code_6Hours {
            get {
                return ResourceManager.GetString("Settings_BackgroundSyncFrequency_Code_6Hours", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Background frequency.
        /// </summary>
        public static string Settings_BackgroundSyncFrequency_Text {
            get {
                return ResourceManager.GetString("Settings_BackgroundSyncFrequency_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Background Synchronization.
        /// </summary>
        public static string Settings_BackgroundSyncHeader_Text {
            get {
                return ResourceManager.GetString("Settings_BackgroundSyncHeader_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Backup and restore.
        /// </summary>
        public static string Settings_BackupAndRestoreTabHeader {
            get {
                return ResourceManager.GetString("Settings_BackupAndRestoreTabHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Shows to start.
        /// </summary>
        public static string Settings_BadgeCounterIncludesShowsToStart {
            get {
                return ResourceManager.GetString("Settings_BadgeCounterIncludesShowsToStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Badge notification enable.
        /// </summary>
        public static string Settings_BadgeNotificationEnabled_Text {
            get {
                return ResourceManager.GetString("Settings_BadgeNotificationEnabled_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sync to a private calendar..
        /// </summary>
        public static string Settings_CalendarSync_Text {
            get {
                return ResourceManager.GetString("Settings_CalendarSync_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Changing language....
        /// </summary>
        public static string Settings_Code_ChangingLanguage {
            get {
                return ResourceManager.GetString("Settings_Code_ChangingLanguage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Group collapsing.
        /// </summary>
        public static string Settings_CollapsingSectionHeader {
            get {
                return ResourceManager.GetString("Settings_CollapsingSectionHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Enable Shows to see collapsing.
        /// </summary>
        public static string Settings_Data_EnableHomeGroupCollapsing_Text {
            get {
                return ResourceManager.GetString("Settings_Data_EnableHomeGroupCollapsing_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Season collapsing.
        /// </summary>
        public static string Settings_Data_EnableSeasonsGroupCollapsing_Text {
            get {
                return ResourceManager.GetString("Settings_Data_EnableSeasonsGroupCollapsing_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à It will ignore all special episodes (episodes of seasons 0)..
        /// </summary>
        public static string Settings_Data_HideAndIgnoreSpecialEpisodes_Text {
            get {
                return ResourceManager.GetString("Settings_Data_HideAndIgnoreSpecialEpisodes_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Hide items you hide on trakt.tv.
        /// </summary>
        public static string Settings_Data_HideHiddenItems_Text {
            get {
                return ResourceManager.GetString("Settings_Data_HideHiddenItems_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Do not block me when I try to mark as seen for an unaired episode..
        /// </summary>
        public static string Settings_Data_LetMeMarkNotAiredEpisodeAsSeen_Text {
            get {
                return ResourceManager.GetString("Settings_Data_LetMeMarkNotAiredEpisodeAsSeen_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Update episode seen at when marking an episode as seen when do far in the past.
        /// </summary>
        public static string Settings_Data_MarkBatchAsSeenALongTimeAgo_Text {
            get {
                return ResourceManager.GetString("Settings_Data_MarkBatchAsSeenALongTimeAgo_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à All shows with episode to see in one group never ending shows in a separated group.
        /// </summary>
        public static string Settings_Data_PutAllShowWithEpToSeeInSameGroup_Text {
            get {
                return ResourceManager.GetString("Settings_Data_PutAllShowWithEpToSeeInSameGroup_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à None means that MIROVIA will not use calendar to display number of episode to watch..
        /// </summary>
        public static string Settings_Data_PutHiddenShowsInAGroupAtTheEnd_Text {
            get {
                return ResourceManager.GetString("Settings_Data_PutHiddenShowsInAGroupAtTheEnd_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à All shows with no episode to see in one group had ended show in a separated group.
        /// </summary>
        public static string Settings_Data_PutShowToStartInASeparateGroup_Text {
            get {
                return ResourceManager.GetString("Settings_Data_PutShowToStartInASeparateGroup_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Both.
        /// </summary>
        public static string Settings_Data_TrackingTarget_Both {
            get {
                return ResourceManager.GetString("Settings_Data_TrackingTarget_Both", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Collection.
        /// </summary>
        public static string Settings_Data_TrackingTarget_Collection {
            get {
                return ResourceManager.GetString("Settings_Data_TrackingTarget_Collection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Watchlist.
        /// </summary>
        public static string Settings_Data_TrackingTarget_Watchlist {
            get {
                return ResourceManager.GetString("Settings_Data_TrackingTarget_Watchlist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;TV Shows for start&quot; calendar target.
        /// </summary>
        public static string Settings_Data_TrackingTargetLabel {
            get {
                return ResourceManager.GetString("Settings_Data_TrackingTargetLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à If enabled it will use the special episodes (season 0) to sum up the total number of episodes left.
        ///Background synchronization handling this setting on next full synchronization..
        /// </summary>
        public static string Settings_Data_UsesSpecialsEpisodesInEpisodeLeftCount_Text {
            get {
                return ResourceManager.GetString("Settings_Data_UsesSpecialsEpisodesInEpisodeLeftCount_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Data.
        /// </summary>
        public static string Settings_DataHeader_Text {
            get {
                return ResourceManager.GetString("Settings_DataHeader_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Debug.
        /// </summary>
        public static string Settings_DebugHeaderText {
            get {
                return ResourceManager.GetString("Settings_DebugHeaderText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Display hours using 24 hours format.
        /// </summary>
        public static string Settings_Display_24HourDates_Text {
            get {
                return ResourceManager.GetString("Settings_Display_24HourDates_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à App data language..
        /// </summary>
        public static string Settings_Display_AppDataLanguage_Text {
            get {
                return ResourceManager.GetString("Settings_Display_AppDataLanguage_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à App language..
        /// </summary>
        public static string Settings_Display_AppLanguage_Text {
            get {
                return ResourceManager.GetString("Settings_Display_AppLanguage_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Available on your next launch.
        /// </summary>
        public static string Settings_Display_Code_AvailableOnNextLaunchReminder {
            get {
                return ResourceManager.GetString("Settings_Display_Code_AvailableOnNextLaunchReminder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à 9 hours after release time.
        /// </summary>
        public static string Settings_Display_Code_NotificationDelay_10Hours {
            get {
                return ResourceManager.GetString("Settings_Display_Code_NotificationDelay_10Hours", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à 12 hours - until the day of release.
        /// </summary>
        public static string Settings_Display_Code_NotificationDelay_12Hours {
            get {
                return ResourceManager.GetString("Settings_Display_Code_NotificationDelay_12Hours", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Notify me 12 hours after its release time.
        /// </summary>
        public static string Settings_Display_Code_NotificationDelay_12HoursAfter {
            get {
                return ResourceManager.GetString("Settings_Display_Code_NotificationDelay_12HoursAfter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à 15 minutes before release time.
        /// </summary>
        public static string Settings_Display_Code_NotificationDelay_15Minutes {
            get {
                return ResourceManager.GetString("Settings_Display_Code_NotificationDelay_15Minutes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Notify me 15 minutes after its release time.
        /// </summary>
        public static string Settings_Display_Code_NotificationDelay_15MinutesAfter {
            get {
                return ResourceManager.GetString("Settings_Display_Code_NotificationDelay_15MinutesAfter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à 2 hours before release time.
        /// </summary>
        public static string Settings_Display_Code_NotificationDelay_2Hours {
            get {
                return ResourceManager.GetString("Settings_Display_Code_NotificationDelay_2Hours", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Notify me 2 hours after its release time.
        /// </summary>
        public static string Settings_Display_Code_NotificationDelay_2HoursAfter {
            get {
                return ResourceManager.GetString("Settings_Display_Code_NotificationDelay_2HoursAfter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à 3 hours.
        /// </summary>
        public static string Settings_Display_Code_NotificationDelay_3Hours {
            get {
                return ResourceManager.GetString("Settings_Display_Code_NotificationDelay_3Hours", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à 5 minutes before release time.
        /// </summary>
        public static string Settings_Display_Code_NotificationDelay_5Minutes {
            get {
                return ResourceManager.GetString("Settings_Display_Code_NotificationDelay_5Minutes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Notify me 5 minutes after its release time.
        /// </summary>
        public static string Settings_Display_Code_NotificationDelay_5MinutesAfter {
            get {
                return ResourceManager.GetString("Settings_Display_Code_NotificationDelay_5MinutesAfter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à 60 minutes before release time.
        /// </summary>
        public static string Settings_Display_Code_NotificationDelay_60Minutes {
            get {
                return ResourceManager.GetString("Settings_Display_Code_NotificationDelay_60Minutes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Notify me 60 minutes after its release time.
        /// </summary>
        public static string Settings_Display_Code_NotificationDelay_60MinutesAfter {
            get {
                return ResourceManager.GetString("Settings_Display_Code_NotificationDelay_60MinutesAfter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à 6 hours.
        /// </summary>
        public static string Settings_Display_Code_NotificationDelay_6Hours {
            get {
                return ResourceManager.GetString("Settings_Display_Code_NotificationDelay_6Hours", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à 8 hours.
        /// </summary>
        public static string Settings_Display_Code_NotificationDelay_8Hours {
            get {
                return ResourceManager.GetString("Settings_Display_Code_NotificationDelay_8Hours", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à One day before release time.
        /// </summary>
        public static string Settings_Display_Code_NotificationDelay_ADay {
            get {
                return ResourceManager.GetString("Settings_Display_Code_NotificationDelay_ADay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Notify me one day after its release time.
        /// </summary>
        public static string Settings_Display_Code_NotificationDelay_ADayAfter {
            get {
                return ResourceManager.GetString("Settings_Display_Code_NotificationDelay_ADayAfter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à A week before release time.
        /// </summary>
        public static string Settings_Display_Code_NotificationDelay_AWeek {
            get {
                return ResourceManager.GetString("Settings_Display_Code_NotificationDelay_AWeek", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Notify me one week after its release time.
        /// </summary>
        public static string Settings_Display_Code_NotificationDelay_AWeekAfter {
            get {
                return ResourceManager.GetString("Settings_Display_Code_NotificationDelay_AWeekAfter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Do not notify me at all.
        /// </summary>
        public static string Settings_Display_Code_NotificationDelay_None {
            get {
                return ResourceManager.GetString("Settings_Display_Code_NotificationDelay_None", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Alphabetic.
        /// </summary>
        public static string Settings_Display_Code_SortOption_Alphabetic {
            get {
                return ResourceManager.GetString("Settings_Display_Code_SortOption_Alphabetic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Alphabetic reverse.
        /// </summary>
        public static string Settings_Display_Code_SortOption_AlphabeticReverse {
            get {
                return ResourceManager.GetString("Settings_Display_Code_SortOption_AlphabeticReverse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à From more episodes to see to less episodes.
        /// </summary>
        public static string Settings_Display_Code_SortOption_EpisodeToSee {
            get {
                return ResourceManager.GetString("Settings_Display_Code_SortOption_EpisodeToSee", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à From less episodes to see to more episodes.
        /// </summary>
        public static string Settings_Display_Code_SortOption_EpisodeToSeeReverse {
            get {
                return ResourceManager.GetString("Settings_Display_Code_SortOption_EpisodeToSeeReverse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à By most recently seen.
        /// </summary>
        public static string Settings_Display_Code_SortOption_LastActionTime {
            get {
                return ResourceManager.GetString("Settings_Display_Code_SortOption_LastActionTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à By not recently seen.
        /// </summary>
        public static string Settings_Display_Code_SortOption_LastActionTimeReverse {
            get {
                return ResourceManager.GetString("Settings_Display_Code_SortOption_LastActionTimeReverse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à From most recent next episode air date.
        /// </summary>
        public static string Settings_Display_Code_SortOption_NextEpisodeAiredDate {
            get {
                return ResourceManager.GetString("Settings_Display_Code_SortOption_NextEpisodeAiredDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à From older next episode air date.
        /// </summary>
        public static string Settings_Display_Code_SortOption_NextEpisodeAiredDateReverse {
            get {
                return ResourceManager.GetString("Settings_Display_Code_SortOption_NextEpisodeAiredDateReverse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Color.
        /// </summary>
        public static string Settings_Display_ColorHeader_Text {
            get {
                return ResourceManager.GetString("Settings_Display_ColorHeader_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Date format.
        /// </summary>
        public static string Settings_Display_DateFormatLabel_Text {
            get {
                return ResourceManager.GetString("Settings_Display_DateFormatLabel_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Font.
        /// </summary>
        public static string Settings_Display_FontHeader_Text {
            get {
                return ResourceManager.GetString("Settings_Display_FontHeader_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Hide ended/seen shows from home page..
        /// </summary>
        public static string Settings_Display_HideEndedAndSeenShowsFromHome_Text {
            get {
                return ResourceManager.GetString("Settings_Display_HideEndedAndSeenShowsFromHome_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Hide seen episodes from Past Episodes tab.
        /// </summary>
        public static string Settings_Display_HideSeenEpFromPastEpisodesTab_Text {
            get {
                return ResourceManager.GetString("Settings_Display_HideSeenEpFromPastEpisodesTab_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ignore MIROVIA translations in English version..
        /// </summary>
        public static string Settings_Display_IgnoreTranslations_Text {
            get {
                return ResourceManager.GetString("Settings_Display_IgnoreTranslations_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Items by row.
        /// </summary>
        public static string Settings_Display_ItemsByRowHeader_Text {
            get {
                return ResourceManager.GetString("Settings_Display_ItemsByRowHeader_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Movie&apos;s startup page.
        /// </summary>
        public static string Settings_Display_MovieStartupPage_Text {
            get {
                return ResourceManager.GetString("Settings_Display_MovieStartupPage_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Receive notifications.
        /// </summary>
        public static string Settings_Display_NotificationDelayHeader_Text {
            get {
                return ResourceManager.GetString("Settings_Display_NotificationDelayHeader_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Show&apos;s startup page.
        /// </summary>
        public static string Settings_Display_ShowDetailsStartupPage_Text {
            get {
                return ResourceManager.GetString("Settings_Display_ShowDetailsStartupPage_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Startup page.
        /// </summary>
        public static string Settings_Display_StartupPage_Text {
            get {
                return ResourceManager.GetString("Settings_Display_StartupPage_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Translations.
        /// </summary>
        public static string Settings_Display_TranslationsHeader_Text {
            get {
                return ResourceManager.GetString("Settings_Display_TranslationsHeader_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à UI.
        /// </summary>
        public static string Settings_Display_UIThemeHeader_Text {
            get {
                return ResourceManager.GetString("Settings_Display_UIThemeHeader_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Personal calendar.
        /// </summary>
        public static string Settings_DisplayCalendarHeader_Text {
            get {
                return ResourceManager.GetString("Settings_DisplayCalendarHeader_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Display.
        /// </summary>
        public static string Settings_DisplayHeader_Text {
            get {
                return ResourceManager.GetString("Settings_DisplayHeader_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Incoming episodes.
        /// </summary>
        public static string Settings_DisplayIncomingHeader_Text {
            get {
                return ResourceManager.GetString("Settings_DisplayIncomingHeader_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Display â€¦ is recommended on main lists.
        /// </summary>
        public static string Settings_DisplayIsRecommendedOnMainList {
            get {
                return ResourceManager.GetString("Settings_DisplayIsRecommendedOnMainList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Enable lock rotation..
        /// </summary>
        public static string Settings_DisplayLockRotation_Text {
            get {
                return ResourceManager.GetString("Settings_DisplayLockRotation_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Lists configuration page.
        /// </summary>
        public static string Settings_DisplayMainListsConfigHeader {
            get {
                return ResourceManager.GetString("Settings_DisplayMainListsConfigHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Popular items.
        /// </summary>
        public static string Settings_DisplayPopularHeader_Text {
            get {
                return ResourceManager.GetString("Settings_DisplayPopularHeader_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Display watching progression.
        /// </summary>
        public static string Settings_DisplayProgressOnMainList {
            get {
                return ResourceManager.GetString("Settings_DisplayProgressOnMainList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Display channel link on Home page..
        /// </summary>
        public static string Settings_DisplayShowChannelOnHomePage {
            get {
                return ResourceManager.GetString("Settings_DisplayShowChannelOnHomePage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à User history.
        /// </summary>
        public static string Settings_DisplayUserHistoryHeader_Text {
            get {
                return ResourceManager.GetString("Settings_DisplayUserHistoryHeader_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Display your rating (if there is any) on items.
        /// </summary>
        public static string Settings_DisplayUserRatingOnMainList {
            get {
                return ResourceManager.GetString("Settings_DisplayUserRatingOnMainList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à How to display an episode in the app.
        /// </summary>
        public static string Settings_EpisodeFormatLabel {
            get {
                return ResourceManager.GetString("Settings_EpisodeFormatLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Backup.
        /// </summary>
        public static string Settings_ExportHeaderText {
            get {
                return ResourceManager.GetString("Settings_ExportHeaderText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Hide ratings of items not yet rated by you.
        /// </summary>
        public static string Settings_HideRatingsOfNotYetRatedItems {
            get {
                return ResourceManager.GetString("Settings_HideRatingsOfNotYetRatedItems", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Live things.
        /// </summary>
        public static string Settings_LiveThings_Header {
            get {
                return ResourceManager.GetString("Settings_LiveThings_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Display incoming episodes in the count.
        /// </summary>
        public static string Settings_LiveTile_DisplayIncomingEpisodes_Text {
            get {
                return ResourceManager.GetString("Settings_LiveTile_DisplayIncomingEpisodes_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Count episodes never seen.
        /// </summary>
        public static string Settings_LiveTile_DisplayUnseenAtLeastOnce_Text {
            get {
                return ResourceManager.GetString("Settings_LiveTile_DisplayUnseenAtLeastOnce_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Enable Cover image..
        /// </summary>
        public static string Settings_LiveTile_ShouldNotUseAppLogo_Text {
            get {
                return ResourceManager.GetString("Settings_LiveTile_ShouldNotUseAppLogo_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Background sync. Must update live tile with shows in progress if exists.
        /// </summary>
        public static string Settings_LiveTile_UseShowWithEpisodeToSeeIfPossible_Text {
            get {
                return ResourceManager.GetString("Settings_LiveTile_UseShowWithEpisodeToSeeIfPossible_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Live tile.
        /// </summary>
        public static string Settings_LiveTileHeader_Text {
            get {
                return ResourceManager.GetString("Settings_LiveTileHeader_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Main display style.
        /// </summary>
        public static string Settings_MainDisplayHeader_Header {
            get {
                return ResourceManager.GetString("Settings_MainDisplayHeader_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à UI customization.
        /// </summary>
        public static string Settings_MainUiCustomizationHeader_Header {
            get {
                return ResourceManager.GetString("Settings_MainUiCustomizationHeader_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Notations/ratings.
        /// </summary>
        public static string Settings_NotationsHeader_Text {
            get {
                return ResourceManager.GetString("Settings_NotationsHeader_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Incoming episodes.
        /// </summary>
        public static string Settings_Notifications_CreateNotificationsForIncomingEpisodes_Text {
            get {
                return ResourceManager.GetString("Settings_Notifications_CreateNotificationsForIncomingEpisodes_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Season release date announcement.
        /// </summary>
        public static string Settings_Notifications_CreateNotificationsForSeasonReleaseDateAnnounced_Text {
            get {
                return ResourceManager.GetString("Settings_Notifications_CreateNotificationsForSeasonReleaseDateAnnounced_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Status changed.
        /// </summary>
        public static string Settings_Notifications_CreateNotificationsForShowStatusChange_Text {
            get {
                return ResourceManager.GetString("Settings_Notifications_CreateNotificationsForShowStatusChange_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Open movie world instead of show world when both worlds are available..
        /// </summary>
        public static string Settings_OpenMovieWorldInsteadOfTVShow {
            get {
                return ResourceManager.GetString("Settings_OpenMovieWorldInsteadOfTVShow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Other.
        /// </summary>
        public static string Settings_Other_Header {
            get {
                return ResourceManager.GetString("Settings_Other_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Settings.
        /// </summary>
        public static string Settings_PageTitle_Text {
            get {
                return ResourceManager.GetString("Settings_PageTitle_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Voting.
        /// </summary>
        public static string Settings_RaterAfterWatchedHeader_Text {
            get {
                return ResourceManager.GetString("Settings_RaterAfterWatchedHeader_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Restore settings.
        /// </summary>
        public static string Settings_RestoreSettingsButtonTitle {
            get {
                return ResourceManager.GetString("Settings_RestoreSettingsButtonTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à List main displayment behavior.
        /// </summary>
        public static string Settings_SeasonCollapsingMode_Header {
            get {
                return ResourceManager.GetString("Settings_SeasonCollapsingMode_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ask user each time.
        /// </summary>
        public static string Settings_SetAsSeenBehavior_Code_AskUserEachTime {
            get {
                return ResourceManager.GetString("Settings_SetAsSeenBehavior_Code_AskUserEachTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Set as seen at a given date.
        /// </summary>
        public static string Settings_SetAsSeenBehavior_Code_SetAsSeenAtAGivenDate {
            get {
                return ResourceManager.GetString("Settings_SetAsSeenBehavior_Code_SetAsSeenAtAGivenDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Set episode as seen at its air date occurence..
        /// </summary>
        public static string Settings_SetAsSeenBehavior_Code_SetAsSeenAtAiredDate {
            get {
                return ResourceManager.GetString("Settings_SetAsSeenBehavior_Code_SetAsSeenAtAiredDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Set as seen at current date.
        /// </summary>
        public static string Settings_SetAsSeenBehavior_Code_SetAsSeenAtCurrentDate {
            get {
                return ResourceManager.GetString("Settings_SetAsSeenBehavior_Code_SetAsSeenAtCurrentDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à When mark as seen.
        /// </summary>
        public static string Settings_SetAsSeenBehavior_Text {
            get {
                return ResourceManager.GetString("Settings_SetAsSeenBehavior_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Comments list sort order.
        /// </summary>
        public static string Settings_SortCommentHeader {
            get {
                return ResourceManager.GetString("Settings_SortCommentHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Comments list sort order.
        /// </summary>
        public static string Settings_SortCommentPAGEHeader {
            get {
                return ResourceManager.GetString("Settings_SortCommentPAGEHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Episodes list sort order.
        /// </summary>
        public static string Settings_SortEpisodesHeader {
            get {
                return ResourceManager.GetString("Settings_SortEpisodesHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Shows list sort order.
        /// </summary>
        public static string Settings_SortHeader_Text {
            get {
                return ResourceManager.GetString("Settings_SortHeader_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Shows with episode to watch list sort order.
        /// </summary>
        public static string Settings_SortHeaderWithEpToSee_Text {
            get {
                return ResourceManager.GetString("Settings_SortHeaderWithEpToSee_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Shows with no episode to watch list sort order.
        /// </summary>
        public static string Settings_SortHeaderWithNOEpToSee_Text {
            get {
                return ResourceManager.GetString("Settings_SortHeaderWithNOEpToSee_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ignore activities while you where not marking an episode to be watched since more than 20 days.
        /// </summary>
        public static string Settings_Stats_IgnoreDaysHigherThan20_Text {
            get {
                return ResourceManager.GetString("Settings_Stats_IgnoreDaysHigherThan20_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Stats.
        /// </summary>
        public static string Settings_StatsHeader_Text {
            get {
                return ResourceManager.GetString("Settings_StatsHeader_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Synchronisation.
        /// </summary>
        public static string Settings_SubGroup_Synchronisation_Text {
            get {
                return ResourceManager.GetString("Settings_SubGroup_Synchronisation_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Every 12 hours.
        /// </summary>
        public static string Settings_SyncTrigger_Code_12Hours {
            get {
                return ResourceManager.GetString("Settings_SyncTrigger_Code_12Hours", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Every 24 hours.
        /// </summary>
        public static string Settings_SyncTrigger_Code_24Hours {
            get {
                return ResourceManager.GetString("Settings_SyncTrigger_Code_24Hours", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Every 48 hours.
        /// </summary>
        public static string Settings_SyncTrigger_Code_48Hours {
            get {
                return ResourceManager.GetString("Settings_SyncTrigger_Code_48Hours", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Every 7 days.
        /// </summary>
        public static string Settings_SyncTrigger_Code_7Days {
            get {
                return ResourceManager.GetString("Settings_SyncTrigger_Code_7Days", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Automatically.
        /// </summary>
        public static string Settings_SyncTrigger_Code_EveryLaunch {
            get {
                return ResourceManager.GetString("Settings_SyncTrigger_Code_EveryLaunch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Manually.
        /// </summary>
        public static string Settings_SyncTrigger_Code_Manually {
            get {
                return ResourceManager.GetString("Settings_SyncTrigger_Code_Manually", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Toast notifications.
        /// </summary>
        public static string Settings_ToastNotificationsHeader_Text {
            get {
                return ResourceManager.GetString("Settings_ToastNotificationsHeader_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à You need to buy one or more donation to customize the UI. If you want to buy please go to Donation page..
        /// </summary>
        public static string Settings_UI_Code_NeedToBuyIAPContent {
            get {
                return ResourceManager.GetString("Settings_UI_Code_NeedToBuyIAPContent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à A donation is required.
        /// </summary>
        public static string Settings_UI_Code_NeedToBuyIAPTitle {
            get {
                return ResourceManager.GetString("Settings_UI_Code_NeedToBuyIAPTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Note: not all areas of the app are customizable.
        /// </summary>
        public static string Settings_UI_FontColorExplanation_Text {
            get {
                return ResourceManager.GetString("Settings_UI_FontColorExplanation_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Use windows phone colors.
        /// </summary>
        public static string Settings_UI_WIndowsColor_Text {
            get {
                return ResourceManager.GetString("Settings_UI_WIndowsColor_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Big.
        /// </summary>
        public static string Settings_UICustom_Code_MiroviaFontSize_Big {
            get {
                return ResourceManager.GetString("Settings_UICustom_Code_MiroviaFontSize_Big", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Bigger.
        /// </summary>
        public static string Settings_UICustom_Code_MiroviaFontSize_Bigger {
            get {
                return ResourceManager.GetString("Settings_UICustom_Code_MiroviaFontSize_Bigger", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Big.
        /// </summary>
        public static string Settings_UICustom_Code_MiroviaFontSize_Header {
            get {
                return ResourceManager.GetString("Settings_UICustom_Code_MiroviaFontSize_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Normal.
        /// </summary>
        public static string Settings_UICustom_Code_MiroviaFontSize_Normal {
            get {
                return ResourceManager.GetString("Settings_UICustom_Code_MiroviaFontSize_Normal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Small.
        /// </summary>
        public static string Settings_UICustom_Code_MiroviaFontSize_Small {
            get {
                return ResourceManager.GetString("Settings_UICustom_Code_MiroviaFontSize_Small", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Smaller.
        /// </summary>
        public static string Settings_UICustom_Code_MiroviaFontSize_Smaller {
            get {
                return ResourceManager.GetString("Settings_UICustom_Code_MiroviaFontSize_Smaller", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Dark.
        /// </summary>
        public static string Settings_UITheme_Dark {
            get {
                return ResourceManager.GetString("Settings_UITheme_Dark", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Light.
        /// </summary>
        public static string Settings_UITheme_Light {
            get {
                return ResourceManager.GetString("Settings_UITheme_Light", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Various.
        /// </summary>
        public static string Settings_Various {
            get {
                return ResourceManager.GetString("Settings_Various", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Display app full screen.
        /// </summary>
        public static string Settings_Various_DisplayAppFullScreen_Text {
            get {
                return ResourceManager.GetString("Settings_Various_DisplayAppFullScreen_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Backup S4W data.
        /// </summary>
        public static string Settings_Various_ExportDatabase {
            get {
                return ResourceManager.GetString("Settings_Various_ExportDatabase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Backup S4W settings.
        /// </summary>
        public static string Settings_Various_ExportSettings {
            get {
                return ResourceManager.GetString("Settings_Various_ExportSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Fix DB.
        /// </summary>
        public static string Settings_Various_FixDb {
            get {
                return ResourceManager.GetString("Settings_Various_FixDb", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Recreate DB.
        /// </summary>
        public static string Settings_Various_RecreateDb {
            get {
                return ResourceManager.GetString("Settings_Various_RecreateDb", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Data will be sloware to be processed.
        /// </summary>
        public static string Settings_Various_RecreateDbExplanation {
            get {
                return ResourceManager.GetString("Settings_Various_RecreateDbExplanation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Remove anime from main lists (Today, Next, Previously watched).
        /// </summary>
        public static string Settings_Various_RemoveAnimeFromRecommendations {
            get {
                return ResourceManager.GetString("Settings_Various_RemoveAnimeFromRecommendations", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Send token to dev.
        /// </summary>
        public static string Settings_Various_SendTokenToDev {
            get {
                return ResourceManager.GetString("Settings_Various_SendTokenToDev", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Set as watched at current date for movie.
        /// </summary>
        public static string Settings_Various_SetAsWatchedAtCurrentDateForMovie {
            get {
                return ResourceManager.GetString("Settings_Various_SetAsWatchedAtCurrentDateForMovie", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Shows to start.
        /// </summary>
        public static string Settings_WidgetCounterIncludesShowsToStart {
            get {
                return ResourceManager.GetString("Settings_WidgetCounterIncludesShowsToStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Widget.
        /// </summary>
        public static string Settings_WidgetHeader {
            get {
                return ResourceManager.GetString("Settings_WidgetHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Widget transparency.
        /// </summary>
        public static string Settings_WidgetTransparency_Header {
            get {
                return ResourceManager.GetString("Settings_WidgetTransparency_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Add to a list.
        /// </summary>
        public static string Show_List_AddToAList_Label {
            get {
                return ResourceManager.GetString("Show_List_AddToAList_Label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Tap on a list to hide or display the item at the same time in the list..
        /// </summary>
        public static string Show_List_AddToListExplanation_Text {
            get {
                return ResourceManager.GetString("Show_List_AddToListExplanation_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Create list.
        /// </summary>
        public static string Show_List_CreateAList_Text {
            get {
                return ResourceManager.GetString("Show_List_CreateAList_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Edit.
        /// </summary>
        public static string Show_List_Edit_Text {
            get {
                return ResourceManager.GetString("Show_List_Edit_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Listed on.
        /// </summary>
        public static string Show_List_ListedOn_Text {
            get {
                return ResourceManager.GetString("Show_List_ListedOn_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Reloading list....
        /// </summary>
        public static string Show_List_RefreshingList_Text {
            get {
                return ResourceManager.GetString("Show_List_RefreshingList_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Remove from this list.
        /// </summary>
        public static string Show_List_RemoveItemFromList_Text {
            get {
                return ResourceManager.GetString("Show_List_RemoveItemFromList_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Recommend this item.
        /// </summary>
        public static string Show_RecommendThis {
            get {
                return ResourceManager.GetString("Show_RecommendThis", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Unrecommend this item.
        /// </summary>
        public static string Show_UnrecommendThis {
            get {
                return ResourceManager.GetString("Show_UnrecommendThis", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Add to your collection.
        /// </summary>
        public static string ShowDetails_AppBar_Add_Label {
            get {
                return ResourceManager.GetString("ShowDetails_AppBar_Add_Label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Comment the show.
        /// </summary>
        public static string ShowDetails_AppBar_AddComment_Label {
            get {
                return ResourceManager.GetString("ShowDetails_AppBar_AddComment_Label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Comment this show.
        /// </summary>
        public static string ShowDetails_AppBar_AddComment_Placeholder {
            get {
                return ResourceManager.GetString("ShowDetails_AppBar_AddComment_Placeholder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Spoil alert.
        /// </summary>
        public static string ShowDetails_AppBar_AddComment_SpoilerAlert {
            get {
                return ResourceManager.GetString("ShowDetails_AppBar_AddComment_SpoilerAlert", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Send.
        /// </summary>
        public static string ShowDetails_AppBar_AddComment_SubmitComment {
            get {
                return ResourceManager.GetString("ShowDetails_AppBar_AddComment_SubmitComment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Hide.
        /// </summary>
        public static string ShowDetails_AppBar_Hide_Label {
            get {
                return ResourceManager.GetString("ShowDetails_AppBar_Hide_Label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Pin.
        /// </summary>
        public static string ShowDetails_AppBar_PinToStart_Label {
            get {
                return ResourceManager.GetString("ShowDetails_AppBar_PinToStart_Label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rate me!.
        /// </summary>
        public static string ShowDetails_AppBar_RateShow_Label {
            get {
                return ResourceManager.GetString("ShowDetails_AppBar_RateShow_Label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Remove.
        /// </summary>
        public static string ShowDetails_AppBar_Remove_Label {
            get {
                return ResourceManager.GetString("ShowDetails_AppBar_Remove_Label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Scroll to last seen episode.
        /// </summary>
        public static string ShowDetails_AppBar_ScollToLastSeenEpisode_Label {
            get {
                return ResourceManager.GetString("ShowDetails_AppBar_ScollToLastSeenEpisode_Label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Go.
        /// </summary>
        public static string ShowDetails_AppBar_Search_Label {
            get {
                return ResourceManager.GetString("ShowDetails_AppBar_Search_Label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Unhide.
        /// </summary>
        public static string ShowDetails_AppBar_UnHide_Label {
            get {
                return ResourceManager.GetString("ShowDetails_AppBar_UnHide_Label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Nothing to display here for the moment.
        /// </summary>
        public static string ShowDetails_Calendar_EmptyPlaceholder_Text {
            get {
                return ResourceManager.GetString("ShowDetails_Calendar_EmptyPlaceholder_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Calendar.
        /// </summary>
        public static string ShowDetails_Calendar_PanelHeader_Header {
            get {
                return ResourceManager.GetString("ShowDetails_Calendar_PanelHeader_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à The show &quot;{0}&quot; will be removed from your collection.
        ///
        ///Do you want to process?.
        /// </summary>
        public static string ShowDetails_Code_AskRemovingContent {
            get {
                return ResourceManager.GetString("ShowDetails_Code_AskRemovingContent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Removing confirmation.
        /// </summary>
        public static string ShowDetails_Code_AskRemovingTitle {
            get {
                return ResourceManager.GetString("ShowDetails_Code_AskRemovingTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à The show &quot;{0}&quot; is not in your collection, cannot removed it.
        /// </summary>
        public static string ShowDetails_Code_CannotRemoveFormat {
            get {
                return ResourceManager.GetString("ShowDetails_Code_CannotRemoveFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à episodes aired.
        /// </summary>
        public static string ShowDetails_Code_Episode_AiredEpisodesPlural {
            get {
                return ResourceManager.GetString("ShowDetails_Code_Episode_AiredEpisodesPlural", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à episode aired.
        /// </summary>
        public static string ShowDetails_Code_Episode_AiredEpisodesSingle {
            get {
                return ResourceManager.GetString("ShowDetails_Code_Episode_AiredEpisodesSingle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à episodes left to see.
        /// </summary>
        public static string ShowDetails_Code_Episode_TotalEpisodeLeftPlural {
            get {
                return ResourceManager.GetString("ShowDetails_Code_Episode_TotalEpisodeLeftPlural", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à episode left to see.
        /// </summary>
        public static string ShowDetails_Code_Episode_TotalEpisodeLeftSingle {
            get {
                return ResourceManager.GetString("ShowDetails_Code_Episode_TotalEpisodeLeftSingle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à seasons.
        /// </summary>
        public static string ShowDetails_Code_Episode_TotalSeasonNumberPlural {
            get {
                return ResourceManager.GetString("ShowDetails_Code_Episode_TotalSeasonNumberPlural", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à season.
        /// </summary>
        public static string ShowDetails_Code_Episode_TotalSeasonNumberSingle {
            get {
                return ResourceManager.GetString("ShowDetails_Code_Episode_TotalSeasonNumberSingle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0} episodes.
        /// </summary>
        public static string ShowDetails_Code_EpisodePlural {
            get {
                return ResourceManager.GetString("ShowDetails_Code_EpisodePlural", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0} episode.
        /// </summary>
        public static string ShowDetails_Code_EpisodeSingle {
            get {
                return ResourceManager.GetString("ShowDetails_Code_EpisodeSingle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Removing...
        ///
        ///Please wait during the operation and do not close the app.
        /// </summary>
        public static string ShowDetails_Code_Removing {
            get {
                return ResourceManager.GetString("ShowDetails_Code_Removing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Season {0}.
        /// </summary>
        public static string ShowDetails_Code_SeasonGroup_Season {
            get {
                return ResourceManager.GetString("ShowDetails_Code_SeasonGroup_Season", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Specials.
        /// </summary>
        public static string ShowDetails_Code_SeasonGroup_Specials {
            get {
                return ResourceManager.GetString("ShowDetails_Code_SeasonGroup_Specials", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Check out this episode &quot;{0}&quot; {1}.
        /// </summary>
        public static string ShowDetails_Code_Share_CheckOutThisEpisodeFormat {
            get {
                return ResourceManager.GetString("ShowDetails_Code_Share_CheckOutThisEpisodeFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Check out this TV show &quot;{0}&quot; {1}.
        /// </summary>
        public static string ShowDetails_Code_Share_CheckOutThisShowFormat {
            get {
                return ResourceManager.GetString("ShowDetails_Code_Share_CheckOutThisShowFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Discovered with TVShow Time S4W (no ads, easy to use).
        /// </summary>
        public static string ShowDetails_Code_Share_DiscoveredWith {
            get {
                return ResourceManager.GetString("ShowDetails_Code_Share_DiscoveredWith", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Cannot update recommendation hide status : {0}.
        /// </summary>
        public static string ShowDetails_Code_ShowInfo_ErrorWhenHidingRecommendation {
            get {
                return ResourceManager.GetString("ShowDetails_Code_ShowInfo_ErrorWhenHidingRecommendation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Similiar.
        /// </summary>
        public static string ShowDetails_Code_SimilarToThisShow {
            get {
                return ResourceManager.GetString("ShowDetails_Code_SimilarToThisShow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Episodes.
        /// </summary>
        public static string ShowDetails_Episode_PanelTitle_Header {
            get {
                return ResourceManager.GetString("ShowDetails_Episode_PanelTitle_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Runtime: {0}.
        /// </summary>
        public static string ShowDetails_Episode_Runtime_Text {
            get {
                return ResourceManager.GetString("ShowDetails_Episode_Runtime_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Open check-in page.
        /// </summary>
        public static string ShowDetails_EpisodeMenu_Checkin_Content {
            get {
                return ResourceManager.GetString("ShowDetails_EpisodeMenu_Checkin_Content", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mark as not seen.
        /// </summary>
        public static string ShowDetails_EpisodeMenu_MarkAsNotSeen_Content {
            get {
                return ResourceManager.GetString("ShowDetails_EpisodeMenu_MarkAsNotSeen_Content", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mark as not seen with previous episodes.
        /// </summary>
        public static string ShowDetails_EpisodeMenu_MarkAsNotSeenWithPrevious_Content {
            get {
                return ResourceManager.GetString("ShowDetails_EpisodeMenu_MarkAsNotSeenWithPrevious_Content", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mark as seen.
        /// </summary>
        public static string ShowDetails_EpisodeMenu_MarkAsSeen_Content {
            get {
                return ResourceManager.GetString("ShowDetails_EpisodeMenu_MarkAsSeen_Content", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mark as seen at a given date.
        /// </summary>
        public static string ShowDetails_EpisodeMenu_MarkAsSeenAtAGivenDate_Content {
            get {
                return ResourceManager.GetString("ShowDetails_EpisodeMenu_MarkAsSeenAtAGivenDate_Content", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mark as seen with previous episodes.
        /// </summary>
        public static string ShowDetails_EpisodeMenu_MarkAsSeenWithPrevious_Content {
            get {
                return ResourceManager.GetString("ShowDetails_EpisodeMenu_MarkAsSeenWithPrevious_Content", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rate episode.
        /// </summary>
        public static string ShowDetails_EpisodeMenu_Rate_Content {
            get {
                return ResourceManager.GetString("ShowDetails_EpisodeMenu_Rate_Content", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Hide season.
        /// </summary>
        public static string ShowDetails_HideSeason {
            get {
                return ResourceManager.GetString("ShowDetails_HideSeason", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Creators.
        /// </summary>
        public static string ShowDetails_Info_Creator_Plural {
            get {
                return ResourceManager.GetString("ShowDetails_Info_Creator_Plural", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Creator.
        /// </summary>
        public static string ShowDetails_Info_Creator_Single {
            get {
                return ResourceManager.GetString("ShowDetails_Info_Creator_Single", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Open show&apos;s homepage notweb page.
        /// </summary>
        public static string ShowDetails_OpenHomePage {
            get {
                return ResourceManager.GetString("ShowDetails_OpenHomePage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Open show in Imdb.
        /// </summary>
        public static string ShowDetails_OpenInImdb {
            get {
                return ResourceManager.GetString("ShowDetails_OpenInImdb", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Open show in Tmdb.
        /// </summary>
        public static string ShowDetails_OpenInTmdb {
            get {
                return ResourceManager.GetString("ShowDetails_OpenInTmdb", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Open show in Trakt.
        /// </summary>
        public static string ShowDetails_OpenInTrakt {
            get {
                return ResourceManager.GetString("ShowDetails_OpenInTrakt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Comment.
        /// </summary>
        public static string ShowDetails_ReplyComment_ButtonText {
            get {
                return ResourceManager.GetString("ShowDetails_ReplyComment_ButtonText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Replying to {0}.
        /// </summary>
        public static string ShowDetails_ReplyComment_ReplyingToFormat {
            get {
                return ResourceManager.GetString("ShowDetails_ReplyComment_ReplyingToFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Do nothing.
        /// </summary>
        public static string ShowDetails_SeasonMenu_DoNothing_Content {
            get {
                return ResourceManager.GetString("ShowDetails_SeasonMenu_DoNothing_Content", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mark season and previous as seen.
        /// </summary>
        public static string ShowDetails_SeasonMenu_MarkSeasonAndPreviousAsSeen_Content {
            get {
                return ResourceManager.GetString("ShowDetails_SeasonMenu_MarkSeasonAndPreviousAsSeen_Content", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mark season as not seen.
        /// </summary>
        public static string ShowDetails_SeasonMenu_MarkSeasonAsNOTsSeen_Content {
            get {
                return ResourceManager.GetString("ShowDetails_SeasonMenu_MarkSeasonAsNOTsSeen_Content", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mark season and previous as not seen.
        /// </summary>
        public static string ShowDetails_SeasonMenu_MarkSeasonAsSeen_Content {
            get {
                return ResourceManager.GetString("ShowDetails_SeasonMenu_MarkSeasonAsSeen_Content", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Share.
        /// </summary>
        public static string ShowDetails_SeasonMenu_Share_Content {
            get {
                return ResourceManager.GetString("ShowDetails_SeasonMenu_Share_Content", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Commented by {0} during season {1}.
        /// </summary>
        public static string ShowDetails_ShowComments_Code_CommentMadeAtDuringSeasonFormat {
            get {
                return ResourceManager.GetString("ShowDetails_ShowComments_Code_CommentMadeAtDuringSeasonFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Display replies.
        /// </summary>
        public static string ShowDetails_ShowComments_Code_DisplayReplies {
            get {
                return ResourceManager.GetString("ShowDetails_ShowComments_Code_DisplayReplies", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Like {0}&apos;s comment.
        /// </summary>
        public static string ShowDetails_ShowComments_Code_Like {
            get {
                return ResourceManager.GetString("ShowDetails_ShowComments_Code_Like", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à No reply.
        /// </summary>
        public static string ShowDetails_ShowComments_Code_ReplyNumberNone {
            get {
                return ResourceManager.GetString("ShowDetails_ShowComments_Code_ReplyNumberNone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0} replies.
        /// </summary>
        public static string ShowDetails_ShowComments_Code_ReplyNumberPlural {
            get {
                return ResourceManager.GetString("ShowDetails_ShowComments_Code_ReplyNumberPlural", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0} reply.
        /// </summary>
        public static string ShowDetails_ShowComments_Code_ReplyNumberSingular {
            get {
                return ResourceManager.GetString("ShowDetails_ShowComments_Code_ReplyNumberSingular", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Unlike {0}&apos;s comment.
        /// </summary>
        public static string ShowDetails_ShowComments_Code_UnLike {
            get {
                return ResourceManager.GetString("ShowDetails_ShowComments_Code_UnLike", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à TVShowTime comments can only be in English for the moment.
        /// </summary>
        public static string ShowDetails_ShowComments_CommentsOnlyAvailableInEnglish_Text {
            get {
                return ResourceManager.GetString("ShowDetails_ShowComments_CommentsOnlyAvailableInEnglish_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Load comments even non-English ones.
        /// </summary>
        public static string ShowDetails_ShowComments_LoadCommentsEvenInNonEnglishButton_Content {
            get {
                return ResourceManager.GetString("ShowDetails_ShowComments_LoadCommentsEvenInNonEnglishButton_Content", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Comments.
        /// </summary>
        public static string ShowDetails_ShowComments_PanelHeader_Header {
            get {
                return ResourceManager.GetString("ShowDetails_ShowComments_PanelHeader_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Replies as displayed in Trakt.tv may differ due to extra comments filter applied on top 10 comments..
        /// </summary>
        public static string ShowDetails_ShowComments_RepliesNumber_Text {
            get {
                return ResourceManager.GetString("ShowDetails_ShowComments_RepliesNumber_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Reveal.
        /// </summary>
        public static string ShowDetails_ShowComments_SpoilerAlertButtonText {
            get {
                return ResourceManager.GetString("ShowDetails_ShowComments_SpoilerAlertButtonText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Tap to reveal.
        /// </summary>
        public static string ShowDetails_ShowComments_SpoilerTapToReveal_Text {
            get {
                return ResourceManager.GetString("ShowDetails_ShowComments_SpoilerTapToReveal_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Network/Channel.
        /// </summary>
        public static string ShowDetails_ShowInfo_Air_Text {
            get {
                return ResourceManager.GetString("ShowDetails_ShowInfo_Air_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Aired at.
        /// </summary>
        public static string ShowDetails_ShowInfo_AirAt_Text {
            get {
                return ResourceManager.GetString("ShowDetails_ShowInfo_AirAt_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Casting {0}.
        /// </summary>
        public static string ShowDetails_ShowInfo_CastGroupHeader_Text {
            get {
                return ResourceManager.GetString("ShowDetails_ShowInfo_CastGroupHeader_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à No cast data to display for the moment. Try again later..
        /// </summary>
        public static string ShowDetails_ShowInfo_CastInError_Text {
            get {
                return ResourceManager.GetString("ShowDetails_ShowInfo_CastInError_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à No cast or crew data to display for the moment. Try again later..
        /// </summary>
        public static string ShowDetails_ShowInfo_CastOrCrewEmpty_Text {
            get {
                return ResourceManager.GetString("ShowDetails_ShowInfo_CastOrCrewEmpty_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Crew {0}.
        /// </summary>
        public static string ShowDetails_ShowInfo_CrewGroupHeader_Text {
            get {
                return ResourceManager.GetString("ShowDetails_ShowInfo_CrewGroupHeader_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à First aired on {0}.
        /// </summary>
        public static string ShowDetails_ShowInfo_FirstYear_Text {
            get {
                return ResourceManager.GetString("ShowDetails_ShowInfo_FirstYear_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Genre: {0}.
        /// </summary>
        public static string ShowDetails_ShowInfo_Genre {
            get {
                return ResourceManager.GetString("ShowDetails_ShowInfo_Genre", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Hide this item from main lists (eg: Popular)..
        /// </summary>
        public static string ShowDetails_ShowInfo_HideRecommendation_Text {
            get {
                return ResourceManager.GetString("ShowDetails_ShowInfo_HideRecommendation_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Original country.
        /// </summary>
        public static string ShowDetails_ShowInfo_OriginalCountryHeader {
            get {
                return ResourceManager.GetString("ShowDetails_ShowInfo_OriginalCountryHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Original name.
        /// </summary>
        public static string ShowDetails_ShowInfo_OriginalNameHeader {
            get {
                return ResourceManager.GetString("ShowDetails_ShowInfo_OriginalNameHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Info.
        /// </summary>
        public static string ShowDetails_ShowInfo_PanelHeader_Header {
            get {
                return ResourceManager.GetString("ShowDetails_ShowInfo_PanelHeader_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rating: {0}/100 ({1} votes).
        /// </summary>
        public static string ShowDetails_ShowInfo_Rating_Text {
            get {
                return ResourceManager.GetString("ShowDetails_ShowInfo_Rating_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rating distribution based on your progression.
        /// </summary>
        public static string ShowDetails_ShowInfo_RatingWith_Text {
            get {
                return ResourceManager.GetString("ShowDetails_ShowInfo_RatingWith_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Average length: {0} minutes..
        /// </summary>
        public static string ShowDetails_ShowInfo_Runtime_Text {
            get {
                return ResourceManager.GetString("ShowDetails_ShowInfo_Runtime_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Seasons rating.
        /// </summary>
        public static string ShowDetails_ShowInfo_SeasonsRatingGroupHeader_Text {
            get {
                return ResourceManager.GetString("ShowDetails_ShowInfo_SeasonsRatingGroupHeader_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Status: {0}.
        ///
        ///.
        /// </summary>
        public static string ShowDetails_ShowInfo_Status_Text {
            get {
                return ResourceManager.GetString("ShowDetails_ShowInfo_Status_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Tmdb.
        /// </summary>
        public static string ShowDetails_ShowInfo_TmdbRatingHeader {
            get {
                return ResourceManager.GetString("ShowDetails_ShowInfo_TmdbRatingHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Total runtime: {0} hours..
        /// </summary>
        public static string ShowDetails_ShowInfo_TotalRuntime {
            get {
                return ResourceManager.GetString("ShowDetails_ShowInfo_TotalRuntime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Cannot load news from Trakt…how sad…
        /// </summary>
        public static string ShowDetails_ShowNews_Error_Text {
            get {
                return ResourceManager.GetString("ShowDetails_ShowNews_Error_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sorry but news from Trakt.tv are only available in English..
        /// </summary>
        public static string ShowDetails_ShowNews_NewsOnlyAvailableInEnglish_Text {
            get {
                return ResourceManager.GetString("ShowDetails_ShowNews_NewsOnlyAvailableInEnglish_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à No news to display at this time.
        /// </summary>
        public static string ShowDetails_ShowNews_NoNewsToDisplay_Text {
            get {
                return ResourceManager.GetString("ShowDetails_ShowNews_NoNewsToDisplay_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à News.
        /// </summary>
        public static string ShowDetails_ShowNews_PanelHeader_Header {
            get {
                return ResourceManager.GetString("ShowDetails_ShowNews_PanelHeader_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Similar shows.
        /// </summary>
        public static string ShowDetails_Similar_PanelHeader_Header {
            get {
                return ResourceManager.GetString("ShowDetails_Similar_PanelHeader_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Display season.
        /// </summary>
        public static string ShowDetails_UnhideSeason {
            get {
                return ResourceManager.GetString("ShowDetails_UnhideSeason", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Default.
        /// </summary>
        public static string ShowDetailsStartupPage_DefaultChoice {
            get {
                return ResourceManager.GetString("ShowDetailsStartupPage_DefaultChoice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Trying to connect to Trakt....
        /// </summary>
        public static string Startup_Code_Connection_ReachingTrakt {
            get {
                return ResourceManager.GetString("Startup_Code_Connection_ReachingTrakt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Trakt is reached....
        /// </summary>
        public static string Startup_Code_Connection_TraktReached {
            get {
                return ResourceManager.GetString("Startup_Code_Connection_TraktReached", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Alternative connection.
        /// </summary>
        public static string Startup_ConnectionLegacyModeButton {
            get {
                return ResourceManager.GetString("Startup_ConnectionLegacyModeButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à No, I use the app in demo/restricted mode.
        /// </summary>
        public static string Startup_Demo_Text {
            get {
                return ResourceManager.GetString("Startup_Demo_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à I allow MIROVIA S4W for WP8 to communicate to websites to get show, episode, and movies images, information, cast and crew information and comments and retrieve your Trakt data for offline usage..
        /// </summary>
        public static string Startup_FlipViewItem1_Content_Text {
            get {
                return ResourceManager.GetString("Startup_FlipViewItem1_Content_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Communicate.
        /// </summary>
        public static string Startup_FlipViewItem1_Title_Text {
            get {
                return ResourceManager.GetString("Startup_FlipViewItem1_Title_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à I allow MIROVIA S4W for WP8 to retrieve and save your Trakt data to trakt.tv..
        /// </summary>
        public static string Startup_FlipViewItem2_Content_Text {
            get {
                return ResourceManager.GetString("Startup_FlipViewItem2_Content_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Retrieve data.
        /// </summary>
        public static string Startup_FlipViewItem2_Title_Text {
            get {
                return ResourceManager.GetString("Startup_FlipViewItem2_Title_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à I allow MIROVIA S4W for WP8 to save your data on this device so you can use it offline..
        /// </summary>
        public static string Startup_FlipViewItem3_Content_Text {
            get {
                return ResourceManager.GetString("Startup_FlipViewItem3_Content_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Save data and images.
        /// </summary>
        public static string Startup_FlipViewItem3_Title_Text {
            get {
                return ResourceManager.GetString("Startup_FlipViewItem3_Title_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Are you ready to check your next episodes, see upcoming ones and manage your cards ?.
        /// </summary>
        public static string Startup_FlipViewItem4_Content_Text {
            get {
                return ResourceManager.GetString("Startup_FlipViewItem4_Content_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Yes, I want to have one on Trakt.tv.
        /// </summary>
        public static string Startup_FlipViewItem4_Title_Text {
            get {
                return ResourceManager.GetString("Startup_FlipViewItem4_Title_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à create account.
        /// </summary>
        public static string Startup_Register_Text {
            get {
                return ResourceManager.GetString("Startup_Register_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Trakt.tv authentication.
        /// </summary>
        public static string Startup_SignIn_Text {
            get {
                return ResourceManager.GetString("Startup_SignIn_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Import of {0} items is in progress : {1}%.
        /// </summary>
        public static string StatusDisplay_ImportInProgressFormat {
            get {
                return ResourceManager.GetString("StatusDisplay_ImportInProgressFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à The synchronization process failed.
        /// </summary>
        public static string StatusDisplay_SyncFailure {
            get {
                return ResourceManager.GetString("StatusDisplay_SyncFailure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Synchronization failure because of a Trakt problem..
        /// </summary>
        public static string StatusDisplay_SyncFailureBecauseOfTrakt {
            get {
                return ResourceManager.GetString("StatusDisplay_SyncFailureBecauseOfTrakt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Calendar sync in progress : {0}%.
        /// </summary>
        public static string StatusDisplay_SyncingCalendar {
            get {
                return ResourceManager.GetString("StatusDisplay_SyncingCalendar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Shows and movies information synchronization.
        /// </summary>
        public static string StatusDisplay_SyncingExtraInfo {
            get {
                return ResourceManager.GetString("StatusDisplay_SyncingExtraInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Hidden items synchronization.
        /// </summary>
        public static string StatusDisplay_SyncingHiddenItems {
            get {
                return ResourceManager.GetString("StatusDisplay_SyncingHiddenItems", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Shows images download : {0}%.
        /// </summary>
        public static string StatusDisplay_SyncingImages {
            get {
                return ResourceManager.GetString("StatusDisplay_SyncingImages", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Movies images sync in progress.
        /// </summary>
        public static string StatusDisplay_SyncingMovieImages {
            get {
                return ResourceManager.GetString("StatusDisplay_SyncingMovieImages", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Movies information sync in progress : {0}%.
        /// </summary>
        public static string StatusDisplay_SyncingMovieInfos {
            get {
                return ResourceManager.GetString("StatusDisplay_SyncingMovieInfos", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ratings sync.
        /// </summary>
        public static string StatusDisplay_SyncingRatings {
            get {
                return ResourceManager.GetString("StatusDisplay_SyncingRatings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Seasons and episodes synchronization.
        /// </summary>
        public static string StatusDisplay_SyncingSeasonsAndEpisodes {
            get {
                return ResourceManager.GetString("StatusDisplay_SyncingSeasonsAndEpisodes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Shows information sync in progress : {0}%.
        /// </summary>
        public static string StatusDisplay_SyncingShowInfos {
            get {
                return ResourceManager.GetString("StatusDisplay_SyncingShowInfos", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Shows sync in progress.
        /// </summary>
        public static string StatusDisplay_SyncingShows {
            get {
                return ResourceManager.GetString("StatusDisplay_SyncingShows", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Translations in English version sync.
        /// </summary>
        public static string StatusDisplay_SyncingTranslations {
            get {
                return ResourceManager.GetString("StatusDisplay_SyncingTranslations", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à A new episode of &apos;{0}&apos; aired {1} hours ago..
        /// </summary>
        public static string ToastNotifications_Code_EpisodeAiredBeforeFormat {
            get {
                return ResourceManager.GetString("ToastNotifications_Code_EpisodeAiredBeforeFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à A new episode of &apos;{0}&apos; aired. Tap here to know more !.
        /// </summary>
        public static string ToastNotifications_Code_EpisodeAiredFormat {
            get {
                return ResourceManager.GetString("ToastNotifications_Code_EpisodeAiredFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &apos;{0}&apos; movie has been realeased. Tap here to know more !.
        /// </summary>
        public static string ToastNotifications_Code_MovieReleased {
            get {
                return ResourceManager.GetString("ToastNotifications_Code_MovieReleased", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Air date for a new season of &quot;{0}&quot; is now available. Tap here to know more !.
        /// </summary>
        public static string ToastNotifications_Code_SeasonReleaseDateAnnouncedFormat {
            get {
                return ResourceManager.GetString("ToastNotifications_Code_SeasonReleaseDateAnnouncedFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;{0}&quot; has changed its status. Tap here to know more !.
        /// </summary>
        public static string ToastNotifications_Code_ShowChangeOfStatusFormat {
            get {
                return ResourceManager.GetString("ToastNotifications_Code_ShowChangeOfStatusFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Tap here to know more !.
        /// </summary>
        public static string ToastNotifications_Code_TapHereToKnowMore {
            get {
                return ResourceManager.GetString("ToastNotifications_Code_TapHereToKnowMore", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à New episode of {0} available on {1}..
        /// </summary>
        public static string ToastNotifications_Code_Win8EpisodeAiredFormat {
            get {
                return ResourceManager.GetString("ToastNotifications_Code_Win8EpisodeAiredFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à New TV Show episode!.
        /// </summary>
        public static string ToastNotifications_Code_Win8EpisodeAiredTitle {
            get {
                return ResourceManager.GetString("ToastNotifications_Code_Win8EpisodeAiredTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à New TV Show episode scheduled!.
        /// </summary>
        public static string ToastNotifications_Code_Win8EpisodeAiredTitleFuture {
            get {
                return ResourceManager.GetString("ToastNotifications_Code_Win8EpisodeAiredTitleFuture", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à New TV Show episode aired!.
        /// </summary>
        public static string ToastNotifications_Code_Win8EpisodeAiredTitlePast {
            get {
                return ResourceManager.GetString("ToastNotifications_Code_Win8EpisodeAiredTitlePast", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Your account has been locked in Trakt.tv, please go to configuration page..
        /// </summary>
        public static string Trakt_AccountLockedContent {
            get {
                return ResourceManager.GetString("Trakt_AccountLockedContent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Account locked.
        /// </summary>
        public static string Trakt_AccountLockedTitle {
            get {
                return ResourceManager.GetString("Trakt_AccountLockedTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Trakt authorization has expired. Opening page..
        /// </summary>
        public static string Trakt_LostAuthorizationContent {
            get {
                return ResourceManager.GetString("Trakt_LostAuthorizationContent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Authorization no longer in place.
        /// </summary>
        public static string Trakt_LostAuthorizationTitle {
            get {
                return ResourceManager.GetString("Trakt_LostAuthorizationTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Alphabetically.
        /// </summary>
        public static string UserLists_SortChoice_SortOption_Alphabetic {
            get {
                return ResourceManager.GetString("UserLists_SortChoice_SortOption_Alphabetic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Alphabetically reverse.
        /// </summary>
        public static string UserLists_SortChoice_SortOption_AlphabeticReverse {
            get {
                return ResourceManager.GetString("UserLists_SortChoice_SortOption_AlphabeticReverse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à By number of items.
        /// </summary>
        public static string UserLists_SortChoice_SortOption_Items {
            get {
                return ResourceManager.GetString("UserLists_SortChoice_SortOption_Items", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à By number of items reverse.
        /// </summary>
        public static string UserLists_SortChoice_SortOption_ItemsReverse {
            get {
                return ResourceManager.GetString("UserLists_SortChoice_SortOption_ItemsReverse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à By rating.
        /// </summary>
        public static string UserLists_SortChoice_SortOption_Rank {
            get {
                return ResourceManager.GetString("UserLists_SortChoice_SortOption_Rank", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à By rating reverse.
        /// </summary>
        public static string UserLists_SortChoice_SortOption_RankReverse {
            get {
                return ResourceManager.GetString("UserLists_SortChoice_SortOption_RankReverse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à By date updated.
        /// </summary>
        public static string UserLists_SortChoice_SortOption_UpdatedAt {
            get {
                return ResourceManager.GetString("UserLists_SortChoice_SortOption_UpdatedAt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à By date updated reverse.
        /// </summary>
        public static string UserLists_SortChoice_SortOption_UpdatedAtReverse {
            get {
                return ResourceManager.GetString("UserLists_SortChoice_SortOption_UpdatedAtReverse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à My future ccollection.
        /// </summary>
        public static string Watchlist_Description {
            get {
                return ResourceManager.GetString("Watchlist_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Watchlist.
        /// </summary>
        public static string Watchlist_Name {
            get {
                return ResourceManager.GetString("Watchlist_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Next episodes to watch.
        /// </summary>
        public static string Widget_NextEp_PanelTitle {
            get {
                return ResourceManager.GetString("Widget_NextEp_PanelTitle", resourceCulture);
            }
        }
    }
}
