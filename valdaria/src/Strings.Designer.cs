namespace valdaria {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Strings() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("valdaria.Strings", typeof(Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string AggressiveTroll {
            get {
                return ResourceManager.GetString("AggressiveTroll", resourceCulture);
            }
        }
        
        internal static string ArmoredAggressiveTroll {
            get {
                return ResourceManager.GetString("ArmoredAggressiveTroll", resourceCulture);
            }
        }
        
        internal static string Art {
            get {
                return ResourceManager.GetString("Art", resourceCulture);
            }
        }
        
        internal static string BabyBear {
            get {
                return ResourceManager.GetString("BabyBear", resourceCulture);
            }
        }
        
        internal static string Back {
            get {
                return ResourceManager.GetString("Back", resourceCulture);
            }
        }
        
        internal static string Bear {
            get {
                return ResourceManager.GetString("Bear", resourceCulture);
            }
        }
        
        internal static string BearsFed {
            get {
                return ResourceManager.GetString("BearsFed", resourceCulture);
            }
        }
        
        internal static string BearsMissed {
            get {
                return ResourceManager.GetString("BearsMissed", resourceCulture);
            }
        }
        
        internal static string BearsSlapped {
            get {
                return ResourceManager.GetString("BearsSlapped", resourceCulture);
            }
        }
        
        internal static string Buy {
            get {
                return ResourceManager.GetString("Buy", resourceCulture);
            }
        }
        
        internal static string By {
            get {
                return ResourceManager.GetString("By", resourceCulture);
            }
        }
        
        internal static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        internal static string ChangeDifficulty {
            get {
                return ResourceManager.GetString("ChangeDifficulty", resourceCulture);
            }
        }
        
        internal static string ChangePage {
            get {
                return ResourceManager.GetString("ChangePage", resourceCulture);
            }
        }
        
        internal static string Coder {
            get {
                return ResourceManager.GetString("Coder", resourceCulture);
            }
        }
        
        internal static string ConfirmNewGame {
            get {
                return ResourceManager.GetString("ConfirmNewGame", resourceCulture);
            }
        }
        
        internal static string ConfirmNewGameB {
            get {
                return ResourceManager.GetString("ConfirmNewGameB", resourceCulture);
            }
        }
        
        internal static string ConfirmNewGameX {
            get {
                return ResourceManager.GetString("ConfirmNewGameX", resourceCulture);
            }
        }
        
        internal static string Congratulations {
            get {
                return ResourceManager.GetString("Congratulations", resourceCulture);
            }
        }
        
        internal static string ContinueGame {
            get {
                return ResourceManager.GetString("ContinueGame", resourceCulture);
            }
        }
        
        internal static string Credits {
            get {
                return ResourceManager.GetString("Credits", resourceCulture);
            }
        }
        
        internal static string CurrentLevel {
            get {
                return ResourceManager.GetString("CurrentLevel", resourceCulture);
            }
        }
        
        internal static string CurrentScore {
            get {
                return ResourceManager.GetString("CurrentScore", resourceCulture);
            }
        }
        
        internal static string CurScore {
            get {
                return ResourceManager.GetString("CurScore", resourceCulture);
            }
        }
        
        internal static string DeviceRemovedText {
            get {
                return ResourceManager.GetString("DeviceRemovedText", resourceCulture);
            }
        }
        
        internal static string DeviceRemovedTitle {
            get {
                return ResourceManager.GetString("DeviceRemovedTitle", resourceCulture);
            }
        }
        
        internal static string DeviceRemovedTryAgain {
            get {
                return ResourceManager.GetString("DeviceRemovedTryAgain", resourceCulture);
            }
        }
        
        internal static string Difficulty {
            get {
                return ResourceManager.GetString("Difficulty", resourceCulture);
            }
        }
        
        internal static string DiffOption {
            get {
                return ResourceManager.GetString("DiffOption", resourceCulture);
            }
        }
        
        internal static string EndGame {
            get {
                return ResourceManager.GetString("EndGame", resourceCulture);
            }
        }
        
        internal static string EOGHard {
            get {
                return ResourceManager.GetString("EOGHard", resourceCulture);
            }
        }
        
        internal static string EOGNormal {
            get {
                return ResourceManager.GetString("EOGNormal", resourceCulture);
            }
        }
        
        internal static string FinalScore {
            get {
                return ResourceManager.GetString("FinalScore", resourceCulture);
            }
        }
        
        internal static string FocusOnFirst {
            get {
                return ResourceManager.GetString("FocusOnFirst", resourceCulture);
            }
        }
        
        internal static string FocusOnMe {
            get {
                return ResourceManager.GetString("FocusOnMe", resourceCulture);
            }
        }
        
        internal static string GameName {
            get {
                return ResourceManager.GetString("GameName", resourceCulture);
            }
        }
        
        internal static string GameOver {
            get {
                return ResourceManager.GetString("GameOver", resourceCulture);
            }
        }
        
        internal static string GO {
            get {
                return ResourceManager.GetString("GO", resourceCulture);
            }
        }
        
        internal static string Grapheux {
            get {
                return ResourceManager.GetString("Grapheux", resourceCulture);
            }
        }
        
        internal static string Hard {
            get {
                return ResourceManager.GetString("Hard", resourceCulture);
            }
        }
        
        internal static string Here {
            get {
                return ResourceManager.GetString("Here", resourceCulture);
            }
        }
        
        internal static string HMSFormat {
            get {
                return ResourceManager.GetString("HMSFormat", resourceCulture);
            }
        }
        
        internal static string HowToPlay {
            get {
                return ResourceManager.GetString("HowToPlay", resourceCulture);
            }
        }
        
        internal static string KingTroll {
            get {
                return ResourceManager.GetString("KingTroll", resourceCulture);
            }
        }
        
        internal static string Level {
            get {
                return ResourceManager.GetString("Level", resourceCulture);
            }
        }
        
        internal static string LevelCompleted {
            get {
                return ResourceManager.GetString("LevelCompleted", resourceCulture);
            }
        }
        
        internal static string LevelX {
            get {
                return ResourceManager.GetString("LevelX", resourceCulture);
            }
        }
        
        internal static string Loading {
            get {
                return ResourceManager.GetString("Loading", resourceCulture);
            }
        }
        
        internal static string LoseBears {
            get {
                return ResourceManager.GetString("LoseBears", resourceCulture);
            }
        }
        
        internal static string LoseTrolls {
            get {
                return ResourceManager.GetString("LoseTrolls", resourceCulture);
            }
        }
        
        internal static string LostBear {
            get {
                return ResourceManager.GetString("LostBear", resourceCulture);
            }
        }
        
        internal static string MainMenu {
            get {
                return ResourceManager.GetString("MainMenu", resourceCulture);
            }
        }
        
        internal static string MainMenuProgressSaved {
            get {
                return ResourceManager.GetString("MainMenuProgressSaved", resourceCulture);
            }
        }
        
        internal static string MoneyFormat {
            get {
                return ResourceManager.GetString("MoneyFormat", resourceCulture);
            }
        }
        
        internal static string MusicVolume {
            get {
                return ResourceManager.GetString("MusicVolume", resourceCulture);
            }
        }
        
        internal static string NewGame {
            get {
                return ResourceManager.GetString("NewGame", resourceCulture);
            }
        }
        
        internal static string Next {
            get {
                return ResourceManager.GetString("Next", resourceCulture);
            }
        }
        
        internal static string NextLevel {
            get {
                return ResourceManager.GetString("NextLevel", resourceCulture);
            }
        }
        
        internal static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }
        
        internal static string NoPrivileges {
            get {
                return ResourceManager.GetString("NoPrivileges", resourceCulture);
            }
        }
        
        internal static string Normal {
            get {
                return ResourceManager.GetString("Normal", resourceCulture);
            }
        }
        
        internal static string NotInDemo {
            get {
                return ResourceManager.GetString("NotInDemo", resourceCulture);
            }
        }
        
        internal static string NotInDemoLight {
            get {
                return ResourceManager.GetString("NotInDemoLight", resourceCulture);
            }
        }
        
        internal static string OK {
            get {
                return ResourceManager.GetString("OK", resourceCulture);
            }
        }
        
        internal static string OnlineRank {
            get {
                return ResourceManager.GetString("OnlineRank", resourceCulture);
            }
        }
        
        internal static string OnlineRankings {
            get {
                return ResourceManager.GetString("OnlineRankings", resourceCulture);
            }
        }
        
        internal static string OnlineRankingsSpyn {
            get {
                return ResourceManager.GetString("OnlineRankingsSpyn", resourceCulture);
            }
        }
        
        internal static string Options {
            get {
                return ResourceManager.GetString("Options", resourceCulture);
            }
        }
        
        internal static string Play {
            get {
                return ResourceManager.GetString("Play", resourceCulture);
            }
        }
        
        internal static string PlayAgain {
            get {
                return ResourceManager.GetString("PlayAgain", resourceCulture);
            }
        }
        
        internal static string Player {
            get {
                return ResourceManager.GetString("Player", resourceCulture);
            }
        }
        
        internal static string PlayerName {
            get {
                return ResourceManager.GetString("PlayerName", resourceCulture);
            }
        }
        
        internal static string PressStart {
            get {
                return ResourceManager.GetString("PressStart", resourceCulture);
            }
        }
        
        internal static string ProgDesign {
            get {
                return ResourceManager.GetString("ProgDesign", resourceCulture);
            }
        }
        
        internal static string Quit {
            get {
                return ResourceManager.GetString("Quit", resourceCulture);
            }
        }
        
        internal static string RestartTuto {
            get {
                return ResourceManager.GetString("RestartTuto", resourceCulture);
            }
        }
        
        internal static string Resume {
            get {
                return ResourceManager.GetString("Resume", resourceCulture);
            }
        }
        
        internal static string ResumeExpl {
            get {
                return ResourceManager.GetString("ResumeExpl", resourceCulture);
            }
        }
        
        internal static string Score {
            get {
                return ResourceManager.GetString("Score", resourceCulture);
            }
        }
        
        internal static string ScoreR {
            get {
                return ResourceManager.GetString("ScoreR", resourceCulture);
            }
        }
        
        internal static string SFXVolume {
            get {
                return ResourceManager.GetString("SFXVolume", resourceCulture);
            }
        }
        
        internal static string SkeletonBear {
            get {
                return ResourceManager.GetString("SkeletonBear", resourceCulture);
            }
        }
        
        internal static string SOLBottom0 {
            get {
                return ResourceManager.GetString("SOLBottom0", resourceCulture);
            }
        }
        
        internal static string SOLBottom1 {
            get {
                return ResourceManager.GetString("SOLBottom1", resourceCulture);
            }
        }
        
        internal static string SOLBottom10 {
            get {
                return ResourceManager.GetString("SOLBottom10", resourceCulture);
            }
        }
        
        internal static string SOLBottom11 {
            get {
                return ResourceManager.GetString("SOLBottom11", resourceCulture);
            }
        }
        
        internal static string SOLBottom12 {
            get {
                return ResourceManager.GetString("SOLBottom12", resourceCulture);
            }
        }
        
        internal static string SOLBottom13 {
            get {
                return ResourceManager.GetString("SOLBottom13", resourceCulture);
            }
        }
        
        internal static string SOLBottom14 {
            get {
                return ResourceManager.GetString("SOLBottom14", resourceCulture);
            }
        }
        
        internal static string SOLBottom15 {
            get {
                return ResourceManager.GetString("SOLBottom15", resourceCulture);
            }
        }
        
        internal static string SOLBottom2 {
            get {
                return ResourceManager.GetString("SOLBottom2", resourceCulture);
            }
        }
        
        internal static string SOLBottom3 {
            get {
                return ResourceManager.GetString("SOLBottom3", resourceCulture);
            }
        }
        
        internal static string SOLBottom4 {
            get {
                return ResourceManager.GetString("SOLBottom4", resourceCulture);
            }
        }
        
        internal static string SOLBottom5 {
            get {
                return ResourceManager.GetString("SOLBottom5", resourceCulture);
            }
        }
        
        internal static string SOLBottom6 {
            get {
                return ResourceManager.GetString("SOLBottom6", resourceCulture);
            }
        }
        
        internal static string SOLBottom7 {
            get {
                return ResourceManager.GetString("SOLBottom7", resourceCulture);
            }
        }
        
        internal static string SOLBottom8 {
            get {
                return ResourceManager.GetString("SOLBottom8", resourceCulture);
            }
        }
        
        internal static string SOLBottom9 {
            get {
                return ResourceManager.GetString("SOLBottom9", resourceCulture);
            }
        }
        
        internal static string SOLBuy {
            get {
                return ResourceManager.GetString("SOLBuy", resourceCulture);
            }
        }
        
        internal static string SOLTop0 {
            get {
                return ResourceManager.GetString("SOLTop0", resourceCulture);
            }
        }
        
        internal static string SOLTop1 {
            get {
                return ResourceManager.GetString("SOLTop1", resourceCulture);
            }
        }
        
        internal static string SOLTop13 {
            get {
                return ResourceManager.GetString("SOLTop13", resourceCulture);
            }
        }
        
        internal static string SOLTop14 {
            get {
                return ResourceManager.GetString("SOLTop14", resourceCulture);
            }
        }
        
        internal static string SOLTop15 {
            get {
                return ResourceManager.GetString("SOLTop15", resourceCulture);
            }
        }
        
        internal static string Sounds {
            get {
                return ResourceManager.GetString("Sounds", resourceCulture);
            }
        }
        
        internal static string SoundsCredits {
            get {
                return ResourceManager.GetString("SoundsCredits", resourceCulture);
            }
        }
        
        internal static string SpeedyBear {
            get {
                return ResourceManager.GetString("SpeedyBear", resourceCulture);
            }
        }
        
        internal static string StarvingBear {
            get {
                return ResourceManager.GetString("StarvingBear", resourceCulture);
            }
        }
        
        internal static string StarvingLostBear {
            get {
                return ResourceManager.GetString("StarvingLostBear", resourceCulture);
            }
        }
        
        internal static string StatsLabel {
            get {
                return ResourceManager.GetString("StatsLabel", resourceCulture);
            }
        }
        
        internal static string StubbornBear {
            get {
                return ResourceManager.GetString("StubbornBear", resourceCulture);
            }
        }
        
        internal static string SUH {
            get {
                return ResourceManager.GetString("SUH", resourceCulture);
            }
        }
        
        internal static string SUHAvailable {
            get {
                return ResourceManager.GetString("SUHAvailable", resourceCulture);
            }
        }
        
        internal static string SUHTrailer {
            get {
                return ResourceManager.GetString("SUHTrailer", resourceCulture);
            }
        }
        
        internal static string Thanks {
            get {
                return ResourceManager.GetString("Thanks", resourceCulture);
            }
        }
        
        internal static string TrickyTroll {
            get {
                return ResourceManager.GetString("TrickyTroll", resourceCulture);
            }
        }
        
        internal static string Troll {
            get {
                return ResourceManager.GetString("Troll", resourceCulture);
            }
        }
        
        internal static string TrollsFed {
            get {
                return ResourceManager.GetString("TrollsFed", resourceCulture);
            }
        }
        
        internal static string TrollsSlapped {
            get {
                return ResourceManager.GetString("TrollsSlapped", resourceCulture);
            }
        }
        
        internal static string Tuto0 {
            get {
                return ResourceManager.GetString("Tuto0", resourceCulture);
            }
        }
        
        internal static string Tuto1 {
            get {
                return ResourceManager.GetString("Tuto1", resourceCulture);
            }
        }
        
        internal static string Tuto2 {
            get {
                return ResourceManager.GetString("Tuto2", resourceCulture);
            }
        }
        
        internal static string Tuto3 {
            get {
                return ResourceManager.GetString("Tuto3", resourceCulture);
            }
        }
        
        internal static string Tuto4 {
            get {
                return ResourceManager.GetString("Tuto4", resourceCulture);
            }
        }
        
        internal static string Tuto5 {
            get {
                return ResourceManager.GetString("Tuto5", resourceCulture);
            }
        }
        
        internal static string Tuto6 {
            get {
                return ResourceManager.GetString("Tuto6", resourceCulture);
            }
        }
        
        internal static string Tuto7 {
            get {
                return ResourceManager.GetString("Tuto7", resourceCulture);
            }
        }
        
        internal static string Tuto8 {
            get {
                return ResourceManager.GetString("Tuto8", resourceCulture);
            }
        }
        
        internal static string TutoOption {
            get {
                return ResourceManager.GetString("TutoOption", resourceCulture);
            }
        }
        
        internal static string Tutorial {
            get {
                return ResourceManager.GetString("Tutorial", resourceCulture);
            }
        }
        
        internal static string TutorialCompleted {
            get {
                return ResourceManager.GetString("TutorialCompleted", resourceCulture);
            }
        }
        
        internal static string TutorialText {
            get {
                return ResourceManager.GetString("TutorialText", resourceCulture);
            }
        }
        
        internal static string Vibration {
            get {
                return ResourceManager.GetString("Vibration", resourceCulture);
            }
        }
        
        internal static string WastedFood {
            get {
                return ResourceManager.GetString("WastedFood", resourceCulture);
            }
        }
        
        internal static string XNAPack {
            get {
                return ResourceManager.GetString("XNAPack", resourceCulture);
            }
        }
        
        internal static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }
    }
}
