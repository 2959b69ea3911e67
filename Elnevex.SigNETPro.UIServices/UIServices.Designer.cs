#pragma warning disable 1591

namespace UIServices {
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class UIServices {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal UIServices() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("UIServices.UIServices", typeof(UIServices).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string AudioManager_AudioForm {
            get {
                return ResourceManager.GetString("AudioManager_AudioForm", resourceCulture);
            }
        }
        
        internal static string AudioManager_AudioFormActive {
            get {
                return ResourceManager.GetString("AudioManager_AudioFormActive", resourceCulture);
            }
        }
        
        internal static string AudioManager_AudioImportgroup {
            get {
                return ResourceManager.GetString("AudioManager_AudioImportgroup", resourceCulture);
            }
        }
        
        internal static string AudioManager_AudioImporttab {
            get {
                return ResourceManager.GetString("AudioManager_AudioImporttab", resourceCulture);
            }
        }
        
        internal static string AudioManager_AudioMictab {
            get {
                return ResourceManager.GetString("AudioManager_AudioMictab", resourceCulture);
            }
        }
        
        internal static string AudioManager_Browse {
            get {
                return ResourceManager.GetString("AudioManager_Browse", resourceCulture);
            }
        }
        
        internal static string AudioManager_btnBrowse {
            get {
                return ResourceManager.GetString("AudioManager_btnBrowse", resourceCulture);
            }
        }
        
        internal static string AudioManager_btnCancel {
            get {
                return ResourceManager.GetString("AudioManager_btnCancel", resourceCulture);
            }
        }
        
        internal static string AudioManager_btnPlay {
            get {
                return ResourceManager.GetString("AudioManager_btnPlay", resourceCulture);
            }
        }
        
        internal static string AudioManager_btnRecord {
            get {
                return ResourceManager.GetString("AudioManager_btnRecord", resourceCulture);
            }
        }
        
        internal static string AudioManager_btnSave {
            get {
                return ResourceManager.GetString("AudioManager_btnSave", resourceCulture);
            }
        }
        
        internal static string AudioManager_btnSaveCancel {
            get {
                return ResourceManager.GetString("AudioManager_btnSaveCancel", resourceCulture);
            }
        }
        
        internal static string AudioManager_btnSaveSave {
            get {
                return ResourceManager.GetString("AudioManager_btnSaveSave", resourceCulture);
            }
        }
        
        internal static string AudioManager_cbxFile {
            get {
                return ResourceManager.GetString("AudioManager_cbxFile", resourceCulture);
            }
        }
        
        internal static string AudioManager_ImportClose {
            get {
                return ResourceManager.GetString("AudioManager_ImportClose", resourceCulture);
            }
        }
        
        internal static string AudioManager_lblExtention {
            get {
                return ResourceManager.GetString("AudioManager_lblExtention", resourceCulture);
            }
        }
        
        internal static string AudioManager_lblFileName {
            get {
                return ResourceManager.GetString("AudioManager_lblFileName", resourceCulture);
            }
        }
        
        internal static string AudioManager_lblHeader {
            get {
                return ResourceManager.GetString("AudioManager_lblHeader", resourceCulture);
            }
        }
        
        internal static string AudioManager_lblImportName {
            get {
                return ResourceManager.GetString("AudioManager_lblImportName", resourceCulture);
            }
        }
        
        internal static string AudioManager_lblImportNameTitle {
            get {
                return ResourceManager.GetString("AudioManager_lblImportNameTitle", resourceCulture);
            }
        }
        
        internal static string AudioManager_lblInitBar {
            get {
                return ResourceManager.GetString("AudioManager_lblInitBar", resourceCulture);
            }
        }
        
        internal static string AudioManager_lblLanguage {
            get {
                return ResourceManager.GetString("AudioManager_lblLanguage", resourceCulture);
            }
        }
        
        internal static string AudioManager_lblLenguage {
            get {
                return ResourceManager.GetString("AudioManager_lblLenguage", resourceCulture);
            }
        }
        
        internal static string AudioManager_lblMaxBar {
            get {
                return ResourceManager.GetString("AudioManager_lblMaxBar", resourceCulture);
            }
        }
        
        internal static string AudioManager_lblMidBar {
            get {
                return ResourceManager.GetString("AudioManager_lblMidBar", resourceCulture);
            }
        }
        
        internal static string AudioManager_lblName {
            get {
                return ResourceManager.GetString("AudioManager_lblName", resourceCulture);
            }
        }
        
        internal static string AudioManager_lblRate {
            get {
                return ResourceManager.GetString("AudioManager_lblRate", resourceCulture);
            }
        }
        
        internal static string AudioManager_lblSpeech {
            get {
                return ResourceManager.GetString("AudioManager_lblSpeech", resourceCulture);
            }
        }
        
        internal static string AudioManager_lblSubHeader {
            get {
                return ResourceManager.GetString("AudioManager_lblSubHeader", resourceCulture);
            }
        }
        
        internal static string AudioManager_lblTTSName {
            get {
                return ResourceManager.GetString("AudioManager_lblTTSName", resourceCulture);
            }
        }
        
        internal static string AudioManager_lblVolume {
            get {
                return ResourceManager.GetString("AudioManager_lblVolume", resourceCulture);
            }
        }
        
        internal static string AudioManager_Manualgroup {
            get {
                return ResourceManager.GetString("AudioManager_Manualgroup", resourceCulture);
            }
        }
        
        internal static string AudioManager_MicClose {
            get {
                return ResourceManager.GetString("AudioManager_MicClose", resourceCulture);
            }
        }
        
        internal static string AudioManager_pause {
            get {
                return ResourceManager.GetString("AudioManager_pause", resourceCulture);
            }
        }
        
        internal static string AudioManager_PlayImport {
            get {
                return ResourceManager.GetString("AudioManager_PlayImport", resourceCulture);
            }
        }
        
        internal static string AudioManager_RateMax {
            get {
                return ResourceManager.GetString("AudioManager_RateMax", resourceCulture);
            }
        }
        
        internal static string AudioManager_RateMin {
            get {
                return ResourceManager.GetString("AudioManager_RateMin", resourceCulture);
            }
        }
        
        internal static string AudioManager_SaveAuto {
            get {
                return ResourceManager.GetString("AudioManager_SaveAuto", resourceCulture);
            }
        }
        
        internal static string AudioManager_SaveConfirm {
            get {
                return ResourceManager.GetString("AudioManager_SaveConfirm", resourceCulture);
            }
        }
        
        internal static string AudioManager_saveFileMsg {
            get {
                return ResourceManager.GetString("AudioManager_saveFileMsg", resourceCulture);
            }
        }
        
        internal static string AudioManager_saveFixedForm {
            get {
                return ResourceManager.GetString("AudioManager_saveFixedForm", resourceCulture);
            }
        }
        
        internal static string AudioManager_saveForm {
            get {
                return ResourceManager.GetString("AudioManager_saveForm", resourceCulture);
            }
        }
        
        internal static string AudioManager_SaveImport {
            get {
                return ResourceManager.GetString("AudioManager_SaveImport", resourceCulture);
            }
        }
        
        internal static string AudioManager_SelectAudioFile {
            get {
                return ResourceManager.GetString("AudioManager_SelectAudioFile", resourceCulture);
            }
        }
        
        internal static string AudioManager_selectFile {
            get {
                return ResourceManager.GetString("AudioManager_selectFile", resourceCulture);
            }
        }
        
        internal static string AudioManager_selectFileMsg {
            get {
                return ResourceManager.GetString("AudioManager_selectFileMsg", resourceCulture);
            }
        }
        
        internal static string AudioManager_SelectVoice {
            get {
                return ResourceManager.GetString("AudioManager_SelectVoice", resourceCulture);
            }
        }
        
        internal static string AudioManager_Speak {
            get {
                return ResourceManager.GetString("AudioManager_Speak", resourceCulture);
            }
        }
        
        internal static string AudioManager_Stop {
            get {
                return ResourceManager.GetString("AudioManager_Stop", resourceCulture);
            }
        }
        
        internal static string AudioManager_TextToSpeechTab {
            get {
                return ResourceManager.GetString("AudioManager_TextToSpeechTab", resourceCulture);
            }
        }
        
        internal static string AudioManager_TTSClose {
            get {
                return ResourceManager.GetString("AudioManager_TTSClose", resourceCulture);
            }
        }
        
        internal static string AudioManager_TTSgroup {
            get {
                return ResourceManager.GetString("AudioManager_TTSgroup", resourceCulture);
            }
        }
        
        internal static string AudioManager_TTSPause {
            get {
                return ResourceManager.GetString("AudioManager_TTSPause", resourceCulture);
            }
        }
        
        internal static string AudioManager_VolumeMax {
            get {
                return ResourceManager.GetString("AudioManager_VolumeMax", resourceCulture);
            }
        }
        
        internal static string AudioManager_VolumeMin {
            get {
                return ResourceManager.GetString("AudioManager_VolumeMin", resourceCulture);
            }
        }
        
        internal static string Capital {
            get {
                return ResourceManager.GetString("Capital", resourceCulture);
            }
        }
        
        internal static string HelpManager_btnCancel {
            get {
                return ResourceManager.GetString("HelpManager_btnCancel", resourceCulture);
            }
        }
        
        internal static string HelpManager_btnSave {
            get {
                return ResourceManager.GetString("HelpManager_btnSave", resourceCulture);
            }
        }
        
        internal static string HelpManager_btnSearch {
            get {
                return ResourceManager.GetString("HelpManager_btnSearch", resourceCulture);
            }
        }
        
        internal static string HelpManager_ckbXmlFile {
            get {
                return ResourceManager.GetString("HelpManager_ckbXmlFile", resourceCulture);
            }
        }
        
        internal static string HelpManager_constValue {
            get {
                return ResourceManager.GetString("HelpManager_constValue", resourceCulture);
            }
        }
        
        internal static string HelpManager_gbSearch {
            get {
                return ResourceManager.GetString("HelpManager_gbSearch", resourceCulture);
            }
        }
        
        internal static string HelpManager_HelpForm {
            get {
                return ResourceManager.GetString("HelpManager_HelpForm", resourceCulture);
            }
        }
        
        internal static string HelpManager_HelpFormActive {
            get {
                return ResourceManager.GetString("HelpManager_HelpFormActive", resourceCulture);
            }
        }
        
        internal static string HelpManager_keyExist {
            get {
                return ResourceManager.GetString("HelpManager_keyExist", resourceCulture);
            }
        }
        
        internal static string HelpManager_lblDescription {
            get {
                return ResourceManager.GetString("HelpManager_lblDescription", resourceCulture);
            }
        }
        
        internal static string HelpManager_lblSubTitle {
            get {
                return ResourceManager.GetString("HelpManager_lblSubTitle", resourceCulture);
            }
        }
        
        internal static string HelpManager_lblTitle {
            get {
                return ResourceManager.GetString("HelpManager_lblTitle", resourceCulture);
            }
        }
        
        internal static string HelpManager_lblValue {
            get {
                return ResourceManager.GetString("HelpManager_lblValue", resourceCulture);
            }
        }
        
        internal static string HelpManager_rbAdd {
            get {
                return ResourceManager.GetString("HelpManager_rbAdd", resourceCulture);
            }
        }
        
        internal static string HelpManager_rbDelete {
            get {
                return ResourceManager.GetString("HelpManager_rbDelete", resourceCulture);
            }
        }
        
        internal static string HelpManager_rbModify {
            get {
                return ResourceManager.GetString("HelpManager_rbModify", resourceCulture);
            }
        }
        
        internal static string HelpManager_rbRead {
            get {
                return ResourceManager.GetString("HelpManager_rbRead", resourceCulture);
            }
        }
        
        internal static string HelpManager_txtSearch {
            get {
                return ResourceManager.GetString("HelpManager_txtSearch", resourceCulture);
            }
        }
        
        internal static string HelpManager_undelateValue {
            get {
                return ResourceManager.GetString("HelpManager_undelateValue", resourceCulture);
            }
        }
        
        internal static string HelpManager_unsaveValue {
            get {
                return ResourceManager.GetString("HelpManager_unsaveValue", resourceCulture);
            }
        }
        
        internal static string LogoManager_btnLoad {
            get {
                return ResourceManager.GetString("LogoManager_btnLoad", resourceCulture);
            }
        }
        
        internal static string LogoManager_Cancel {
            get {
                return ResourceManager.GetString("LogoManager_Cancel", resourceCulture);
            }
        }
        
        internal static string LogoManager_Clear {
            get {
                return ResourceManager.GetString("LogoManager_Clear", resourceCulture);
            }
        }
        
        internal static string LogoManager_ClickPrompt {
            get {
                return ResourceManager.GetString("LogoManager_ClickPrompt", resourceCulture);
            }
        }
        
        internal static string LogoManager_Close {
            get {
                return ResourceManager.GetString("LogoManager_Close", resourceCulture);
            }
        }
        
        internal static string LogoManager_FileMgr {
            get {
                return ResourceManager.GetString("LogoManager_FileMgr", resourceCulture);
            }
        }
        
        internal static string LogoManager_Filename {
            get {
                return ResourceManager.GetString("LogoManager_Filename", resourceCulture);
            }
        }
        
        internal static string LogoManager_LogoFiles {
            get {
                return ResourceManager.GetString("LogoManager_LogoFiles", resourceCulture);
            }
        }
        
        internal static string LogoManager_LogoManagerForm {
            get {
                return ResourceManager.GetString("LogoManager_LogoManagerForm", resourceCulture);
            }
        }
        
        internal static string LogoManager_Magnify {
            get {
                return ResourceManager.GetString("LogoManager_Magnify", resourceCulture);
            }
        }
        
        internal static string LogoManager_Open {
            get {
                return ResourceManager.GetString("LogoManager_Open", resourceCulture);
            }
        }
        
        internal static string LogoManager_Overwrite {
            get {
                return ResourceManager.GetString("LogoManager_Overwrite", resourceCulture);
            }
        }
        
        internal static string LogoManager_OverwriteTitle {
            get {
                return ResourceManager.GetString("LogoManager_OverwriteTitle", resourceCulture);
            }
        }
        
        internal static string LogoManager_Palette {
            get {
                return ResourceManager.GetString("LogoManager_Palette", resourceCulture);
            }
        }
        
        internal static string LogoManager_Preview {
            get {
                return ResourceManager.GetString("LogoManager_Preview", resourceCulture);
            }
        }
        
        internal static string LogoManager_Save {
            get {
                return ResourceManager.GetString("LogoManager_Save", resourceCulture);
            }
        }
        
        internal static string LogoManager_SaveAs {
            get {
                return ResourceManager.GetString("LogoManager_SaveAs", resourceCulture);
            }
        }
        
        internal static string LogoManager_SaveAsForm {
            get {
                return ResourceManager.GetString("LogoManager_SaveAsForm", resourceCulture);
            }
        }
        
        internal static string LogoManager_SaveError {
            get {
                return ResourceManager.GetString("LogoManager_SaveError", resourceCulture);
            }
        }
        
        internal static string LogoManager_SaveFilename {
            get {
                return ResourceManager.GetString("LogoManager_SaveFilename", resourceCulture);
            }
        }
        
        internal static string LogoManager_SavePrompt {
            get {
                return ResourceManager.GetString("LogoManager_SavePrompt", resourceCulture);
            }
        }
        
        internal static string LogoManager_SizeMessage {
            get {
                return ResourceManager.GetString("LogoManager_SizeMessage", resourceCulture);
            }
        }
        
        internal static string LogoManager_SizeTitle {
            get {
                return ResourceManager.GetString("LogoManager_SizeTitle", resourceCulture);
            }
        }
        
        internal static string LogoManager_SubHeaderDescription {
            get {
                return ResourceManager.GetString("LogoManager_SubHeaderDescription", resourceCulture);
            }
        }
        
        internal static string LogoManager_SubHeaderTitle {
            get {
                return ResourceManager.GetString("LogoManager_SubHeaderTitle", resourceCulture);
            }
        }
        
        internal static string LogoManager_ViewSaveClose {
            get {
                return ResourceManager.GetString("LogoManager_ViewSaveClose", resourceCulture);
            }
        }
        
        internal static string ParameterServer_ConnectionMessage {
            get {
                return ResourceManager.GetString("ParameterServer_ConnectionMessage", resourceCulture);
            }
        }
        
        internal static string ParameterServer_ConnectionTitle {
            get {
                return ResourceManager.GetString("ParameterServer_ConnectionTitle", resourceCulture);
            }
        }
        
        internal static string ParameterServer_LogOffMessage {
            get {
                return ResourceManager.GetString("ParameterServer_LogOffMessage", resourceCulture);
            }
        }
        
        internal static string ParameterServer_LogOffTitle {
            get {
                return ResourceManager.GetString("ParameterServer_LogOffTitle", resourceCulture);
            }
        }
        
        internal static string ParameterServerAbout_CompatibleLabel {
            get {
                return ResourceManager.GetString("ParameterServerAbout_CompatibleLabel", resourceCulture);
            }
        }
        
        internal static string ParameterServerAbout_CopyrightLabel {
            get {
                return ResourceManager.GetString("ParameterServerAbout_CopyrightLabel", resourceCulture);
            }
        }
        
        internal static string ParameterServerAbout_DescriptionLabel {
            get {
                return ResourceManager.GetString("ParameterServerAbout_DescriptionLabel", resourceCulture);
            }
        }
        
        internal static string ParameterServerAbout_LinkLabel {
            get {
                return ResourceManager.GetString("ParameterServerAbout_LinkLabel", resourceCulture);
            }
        }
        
        internal static string ParameterServerAbout_okButton {
            get {
                return ResourceManager.GetString("ParameterServerAbout_okButton", resourceCulture);
            }
        }
        
        internal static string ParameterServerAbout_Panel1Label {
            get {
                return ResourceManager.GetString("ParameterServerAbout_Panel1Label", resourceCulture);
            }
        }
        
        internal static string ParameterServerAbout_Panel2Label {
            get {
                return ResourceManager.GetString("ParameterServerAbout_Panel2Label", resourceCulture);
            }
        }
        
        internal static string ParameterServerAbout_Panel3Label {
            get {
                return ResourceManager.GetString("ParameterServerAbout_Panel3Label", resourceCulture);
            }
        }
        
        internal static string ParameterServerAbout_ParameterServerAbout {
            get {
                return ResourceManager.GetString("ParameterServerAbout_ParameterServerAbout", resourceCulture);
            }
        }
        
        internal static string ParameterServerAbout_TitleLabel {
            get {
                return ResourceManager.GetString("ParameterServerAbout_TitleLabel", resourceCulture);
            }
        }
        
        internal static string ParameterServerAbout_VersionLabel {
            get {
                return ResourceManager.GetString("ParameterServerAbout_VersionLabel", resourceCulture);
            }
        }
        
        internal static string ParameterServerAbout_Warning1Label {
            get {
                return ResourceManager.GetString("ParameterServerAbout_Warning1Label", resourceCulture);
            }
        }
        
        internal static string ParameterServerAbout_Warning2Label {
            get {
                return ResourceManager.GetString("ParameterServerAbout_Warning2Label", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_About {
            get {
                return ResourceManager.GetString("ParameterServerClient_About", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_Admin {
            get {
                return ResourceManager.GetString("ParameterServerClient_Admin", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_Advanced {
            get {
                return ResourceManager.GetString("ParameterServerClient_Advanced", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_CannotFindPanel {
            get {
                return ResourceManager.GetString("ParameterServerClient_CannotFindPanel", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_Client {
            get {
                return ResourceManager.GetString("ParameterServerClient_Client", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_ConfigEditIssue {
            get {
                return ResourceManager.GetString("ParameterServerClient_ConfigEditIssue", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_ConfigErrorMessage {
            get {
                return ResourceManager.GetString("ParameterServerClient_ConfigErrorMessage", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_ConfigErrorTitle {
            get {
                return ResourceManager.GetString("ParameterServerClient_ConfigErrorTitle", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_ConfigExportIssue {
            get {
                return ResourceManager.GetString("ParameterServerClient_ConfigExportIssue", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_ConfigImportFail {
            get {
                return ResourceManager.GetString("ParameterServerClient_ConfigImportFail", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_ConfigIssueTitle {
            get {
                return ResourceManager.GetString("ParameterServerClient_ConfigIssueTitle", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_ConfigReceived {
            get {
                return ResourceManager.GetString("ParameterServerClient_ConfigReceived", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_ConfigReceiveFail {
            get {
                return ResourceManager.GetString("ParameterServerClient_ConfigReceiveFail", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_ConfigSaveError {
            get {
                return ResourceManager.GetString("ParameterServerClient_ConfigSaveError", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_ConfigSendFail {
            get {
                return ResourceManager.GetString("ParameterServerClient_ConfigSendFail", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_ConfigSent {
            get {
                return ResourceManager.GetString("ParameterServerClient_ConfigSent", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_Confirm {
            get {
                return ResourceManager.GetString("ParameterServerClient_Confirm", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_ConfirmMove {
            get {
                return ResourceManager.GetString("ParameterServerClient_ConfirmMove", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_DefinePassword {
            get {
                return ResourceManager.GetString("ParameterServerClient_DefinePassword", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_DeleteEntityMessage {
            get {
                return ResourceManager.GetString("ParameterServerClient_DeleteEntityMessage", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_DeleteEntityTitle {
            get {
                return ResourceManager.GetString("ParameterServerClient_DeleteEntityTitle", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_DeleteErrorMessage {
            get {
                return ResourceManager.GetString("ParameterServerClient_DeleteErrorMessage", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_DeleteErrorTitle {
            get {
                return ResourceManager.GetString("ParameterServerClient_DeleteErrorTitle", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_DeleteNodeConfirm {
            get {
                return ResourceManager.GetString("ParameterServerClient_DeleteNodeConfirm", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_DeleteNodeTitle {
            get {
                return ResourceManager.GetString("ParameterServerClient_DeleteNodeTitle", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_DownloadConfiguration {
            get {
                return ResourceManager.GetString("ParameterServerClient_DownloadConfiguration", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_EditConfiguration {
            get {
                return ResourceManager.GetString("ParameterServerClient_EditConfiguration", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_EntitySaveIssue {
            get {
                return ResourceManager.GetString("ParameterServerClient_EntitySaveIssue", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_ErrorTitle {
            get {
                return ResourceManager.GetString("ParameterServerClient_ErrorTitle", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_Exit {
            get {
                return ResourceManager.GetString("ParameterServerClient_Exit", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_ExportConfiguration {
            get {
                return ResourceManager.GetString("ParameterServerClient_ExportConfiguration", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_FailedExportTitle {
            get {
                return ResourceManager.GetString("ParameterServerClient_FailedExportTitle", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_File {
            get {
                return ResourceManager.GetString("ParameterServerClient_File", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_FoundPanel {
            get {
                return ResourceManager.GetString("ParameterServerClient_FoundPanel", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_Generic {
            get {
                return ResourceManager.GetString("ParameterServerClient_Generic", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_Help {
            get {
                return ResourceManager.GetString("ParameterServerClient_Help", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_History {
            get {
                return ResourceManager.GetString("ParameterServerClient_History", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_ImportConfiguration {
            get {
                return ResourceManager.GetString("ParameterServerClient_ImportConfiguration", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_Login {
            get {
                return ResourceManager.GetString("ParameterServerClient_Login", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_Logout {
            get {
                return ResourceManager.GetString("ParameterServerClient_Logout", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_MainDescription {
            get {
                return ResourceManager.GetString("ParameterServerClient_MainDescription", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_MenuAbout {
            get {
                return ResourceManager.GetString("ParameterServerClient_MenuAbout", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_MenuAdd {
            get {
                return ResourceManager.GetString("ParameterServerClient_MenuAdd", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_MenuAdmin {
            get {
                return ResourceManager.GetString("ParameterServerClient_MenuAdmin", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_MenuDelete {
            get {
                return ResourceManager.GetString("ParameterServerClient_MenuDelete", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_MenuExit {
            get {
                return ResourceManager.GetString("ParameterServerClient_MenuExit", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_MenuExportWizard {
            get {
                return ResourceManager.GetString("ParameterServerClient_MenuExportWizard", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_MenuFile {
            get {
                return ResourceManager.GetString("ParameterServerClient_MenuFile", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_MenuHelp {
            get {
                return ResourceManager.GetString("ParameterServerClient_MenuHelp", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_MenuImportWizard {
            get {
                return ResourceManager.GetString("ParameterServerClient_MenuImportWizard", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_MenuLogin {
            get {
                return ResourceManager.GetString("ParameterServerClient_MenuLogin", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_MenuLogout {
            get {
                return ResourceManager.GetString("ParameterServerClient_MenuLogout", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_MenuReports {
            get {
                return ResourceManager.GetString("ParameterServerClient_MenuReports", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_MenuSystemLogs {
            get {
                return ResourceManager.GetString("ParameterServerClient_MenuSystemLogs", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_MenuSystemwideTimeSync {
            get {
                return ResourceManager.GetString("ParameterServerClient_MenuSystemwideTimeSync", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_MenuTable {
            get {
                return ResourceManager.GetString("ParameterServerClient_MenuTable", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_MenuTree {
            get {
                return ResourceManager.GetString("ParameterServerClient_MenuTree", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_MenuUserProfiles {
            get {
                return ResourceManager.GetString("ParameterServerClient_MenuUserProfiles", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_MenuUsers {
            get {
                return ResourceManager.GetString("ParameterServerClient_MenuUsers", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_MenuView {
            get {
                return ResourceManager.GetString("ParameterServerClient_MenuView", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_MenuView1 {
            get {
                return ResourceManager.GetString("ParameterServerClient_MenuView1", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_Move {
            get {
                return ResourceManager.GetString("ParameterServerClient_Move", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_NoConfigFound {
            get {
                return ResourceManager.GetString("ParameterServerClient_NoConfigFound", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_NodeAdd {
            get {
                return ResourceManager.GetString("ParameterServerClient_NodeAdd", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_NodeDelete {
            get {
                return ResourceManager.GetString("ParameterServerClient_NodeDelete", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_NodeEdit {
            get {
                return ResourceManager.GetString("ParameterServerClient_NodeEdit", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_NodeReset {
            get {
                return ResourceManager.GetString("ParameterServerClient_NodeReset", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_NoRootMessage {
            get {
                return ResourceManager.GetString("ParameterServerClient_NoRootMessage", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_NoRootMove {
            get {
                return ResourceManager.GetString("ParameterServerClient_NoRootMove", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_NoRootTitle {
            get {
                return ResourceManager.GetString("ParameterServerClient_NoRootTitle", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_NumericOnly {
            get {
                return ResourceManager.GetString("ParameterServerClient_NumericOnly", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_Panel {
            get {
                return ResourceManager.GetString("ParameterServerClient_Panel", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_PanelErrorMessage {
            get {
                return ResourceManager.GetString("ParameterServerClient_PanelErrorMessage", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_PanelNotInEngMode {
            get {
                return ResourceManager.GetString("ParameterServerClient_PanelNotInEngMode", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_PanelTitle {
            get {
                return ResourceManager.GetString("ParameterServerClient_PanelTitle", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_ParameterServerClient {
            get {
                return ResourceManager.GetString("ParameterServerClient_ParameterServerClient", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_RefreshError {
            get {
                return ResourceManager.GetString("ParameterServerClient_RefreshError", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_Reports {
            get {
                return ResourceManager.GetString("ParameterServerClient_Reports", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_ResetErrorMessage {
            get {
                return ResourceManager.GetString("ParameterServerClient_ResetErrorMessage", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_ResetErrorTitle {
            get {
                return ResourceManager.GetString("ParameterServerClient_ResetErrorTitle", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_ResetNodeConfirm {
            get {
                return ResourceManager.GetString("ParameterServerClient_ResetNodeConfirm", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_ResetNodeTitle {
            get {
                return ResourceManager.GetString("ParameterServerClient_ResetNodeTitle", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_RevertToPreviousConfig {
            get {
                return ResourceManager.GetString("ParameterServerClient_RevertToPreviousConfig", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_SaveError {
            get {
                return ResourceManager.GetString("ParameterServerClient_SaveError", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_ServiceCompany {
            get {
                return ResourceManager.GetString("ParameterServerClient_ServiceCompany", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_SubDescription {
            get {
                return ResourceManager.GetString("ParameterServerClient_SubDescription", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_SystemLogs {
            get {
                return ResourceManager.GetString("ParameterServerClient_SystemLogs", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_Table {
            get {
                return ResourceManager.GetString("ParameterServerClient_Table", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_TableAddress {
            get {
                return ResourceManager.GetString("ParameterServerClient_TableAddress", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_TableClient {
            get {
                return ResourceManager.GetString("ParameterServerClient_TableClient", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_TableID {
            get {
                return ResourceManager.GetString("ParameterServerClient_TableID", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_TableInstallationName {
            get {
                return ResourceManager.GetString("ParameterServerClient_TableInstallationName", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_TablePanelType {
            get {
                return ResourceManager.GetString("ParameterServerClient_TablePanelType", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_TableServiceCompany {
            get {
                return ResourceManager.GetString("ParameterServerClient_TableServiceCompany", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_TableSubDescription {
            get {
                return ResourceManager.GetString("ParameterServerClient_TableSubDescription", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_TimeSyncConfirm {
            get {
                return ResourceManager.GetString("ParameterServerClient_TimeSyncConfirm", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_TimeSyncFail {
            get {
                return ResourceManager.GetString("ParameterServerClient_TimeSyncFail", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_TimeSyncSucessfull {
            get {
                return ResourceManager.GetString("ParameterServerClient_TimeSyncSucessfull", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_TimeSyncTitle {
            get {
                return ResourceManager.GetString("ParameterServerClient_TimeSyncTitle", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_To {
            get {
                return ResourceManager.GetString("ParameterServerClient_To", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_Tree {
            get {
                return ResourceManager.GetString("ParameterServerClient_Tree", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_TreeSubDescription {
            get {
                return ResourceManager.GetString("ParameterServerClient_TreeSubDescription", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_UploadConfiguration {
            get {
                return ResourceManager.GetString("ParameterServerClient_UploadConfiguration", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_UserAddIssue {
            get {
                return ResourceManager.GetString("ParameterServerClient_UserAddIssue", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_UserProfiles {
            get {
                return ResourceManager.GetString("ParameterServerClient_UserProfiles", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_Users {
            get {
                return ResourceManager.GetString("ParameterServerClient_Users", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_UsersAdd {
            get {
                return ResourceManager.GetString("ParameterServerClient_UsersAdd", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_UserSaveIssue {
            get {
                return ResourceManager.GetString("ParameterServerClient_UserSaveIssue", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_UsersDelete {
            get {
                return ResourceManager.GetString("ParameterServerClient_UsersDelete", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_UsersView {
            get {
                return ResourceManager.GetString("ParameterServerClient_UsersView", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_UserUpdateIssue {
            get {
                return ResourceManager.GetString("ParameterServerClient_UserUpdateIssue", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_View {
            get {
                return ResourceManager.GetString("ParameterServerClient_View", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_ViewChanges {
            get {
                return ResourceManager.GetString("ParameterServerClient_ViewChanges", resourceCulture);
            }
        }
        
        internal static string ParameterServerClient_ViewChangesError {
            get {
                return ResourceManager.GetString("ParameterServerClient_ViewChangesError", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmApplicationLog_Error {
            get {
                return ResourceManager.GetString("ParameterServerfrmApplicationLog_Error", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmApplicationLog_FilterGroup {
            get {
                return ResourceManager.GetString("ParameterServerfrmApplicationLog_FilterGroup", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmApplicationLog_From {
            get {
                return ResourceManager.GetString("ParameterServerfrmApplicationLog_From", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmApplicationLog_Information {
            get {
                return ResourceManager.GetString("ParameterServerfrmApplicationLog_Information", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmApplicationLog_LogUser {
            get {
                return ResourceManager.GetString("ParameterServerfrmApplicationLog_LogUser", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmApplicationLog_MinLevel {
            get {
                return ResourceManager.GetString("ParameterServerfrmApplicationLog_MinLevel", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmApplicationLog_MinType {
            get {
                return ResourceManager.GetString("ParameterServerfrmApplicationLog_MinType", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmApplicationLog_NoTime {
            get {
                return ResourceManager.GetString("ParameterServerfrmApplicationLog_NoTime", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmApplicationLog_ParameterServerfrmApplicationLog {
            get {
                return ResourceManager.GetString("ParameterServerfrmApplicationLog_ParameterServerfrmApplicationLog", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmApplicationLog_Search {
            get {
                return ResourceManager.GetString("ParameterServerfrmApplicationLog_Search", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmApplicationLog_TableDate {
            get {
                return ResourceManager.GetString("ParameterServerfrmApplicationLog_TableDate", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmApplicationLog_TableLevel {
            get {
                return ResourceManager.GetString("ParameterServerfrmApplicationLog_TableLevel", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmApplicationLog_TableMessage {
            get {
                return ResourceManager.GetString("ParameterServerfrmApplicationLog_TableMessage", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmApplicationLog_TableType {
            get {
                return ResourceManager.GetString("ParameterServerfrmApplicationLog_TableType", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmApplicationLog_TableUser {
            get {
                return ResourceManager.GetString("ParameterServerfrmApplicationLog_TableUser", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmApplicationLog_To {
            get {
                return ResourceManager.GetString("ParameterServerfrmApplicationLog_To", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmApplicationLog_Unknown {
            get {
                return ResourceManager.GetString("ParameterServerfrmApplicationLog_Unknown", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmApplicationLog_Warning {
            get {
                return ResourceManager.GetString("ParameterServerfrmApplicationLog_Warning", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmBrowser_ParameterServerfrmBrowser {
            get {
                return ResourceManager.GetString("ParameterServerfrmBrowser_ParameterServerfrmBrowser", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmClient_AccountGroupBox {
            get {
                return ResourceManager.GetString("ParameterServerfrmClient_AccountGroupBox", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmClient_AccountName {
            get {
                return ResourceManager.GetString("ParameterServerfrmClient_AccountName", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmClient_AccountNo {
            get {
                return ResourceManager.GetString("ParameterServerfrmClient_AccountNo", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmClient_Address1Label {
            get {
                return ResourceManager.GetString("ParameterServerfrmClient_Address1Label", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmClient_Address2Label {
            get {
                return ResourceManager.GetString("ParameterServerfrmClient_Address2Label", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmClient_Address3Label {
            get {
                return ResourceManager.GetString("ParameterServerfrmClient_Address3Label", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmClient_AddressGroupBox {
            get {
                return ResourceManager.GetString("ParameterServerfrmClient_AddressGroupBox", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmClient_Apply {
            get {
                return ResourceManager.GetString("ParameterServerfrmClient_Apply", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmClient_Cancel {
            get {
                return ResourceManager.GetString("ParameterServerfrmClient_Cancel", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmClient_ContactEmailLabel {
            get {
                return ResourceManager.GetString("ParameterServerfrmClient_ContactEmailLabel", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmClient_ContactGroupBox {
            get {
                return ResourceManager.GetString("ParameterServerfrmClient_ContactGroupBox", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmClient_ContactNameLabel {
            get {
                return ResourceManager.GetString("ParameterServerfrmClient_ContactNameLabel", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmClient_ContactPhone1Label {
            get {
                return ResourceManager.GetString("ParameterServerfrmClient_ContactPhone1Label", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmClient_ContactPhone2Label {
            get {
                return ResourceManager.GetString("ParameterServerfrmClient_ContactPhone2Label", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmClient_CountryLabel {
            get {
                return ResourceManager.GetString("ParameterServerfrmClient_CountryLabel", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmClient_DescriptionGeneral {
            get {
                return ResourceManager.GetString("ParameterServerfrmClient_DescriptionGeneral", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmClient_EmailLabel {
            get {
                return ResourceManager.GetString("ParameterServerfrmClient_EmailLabel", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmClient_FaxLabel {
            get {
                return ResourceManager.GetString("ParameterServerfrmClient_FaxLabel", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmClient_GeneralGroupBox {
            get {
                return ResourceManager.GetString("ParameterServerfrmClient_GeneralGroupBox", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmClient_MemoGroup {
            get {
                return ResourceManager.GetString("ParameterServerfrmClient_MemoGroup", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmClient_NameGeneral {
            get {
                return ResourceManager.GetString("ParameterServerfrmClient_NameGeneral", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmClient_NotesLabel {
            get {
                return ResourceManager.GetString("ParameterServerfrmClient_NotesLabel", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmClient_ParameterServerfrmClient {
            get {
                return ResourceManager.GetString("ParameterServerfrmClient_ParameterServerfrmClient", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmClient_ParentGeneral {
            get {
                return ResourceManager.GetString("ParameterServerfrmClient_ParentGeneral", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmClient_PostCodeLabel {
            get {
                return ResourceManager.GetString("ParameterServerfrmClient_PostCodeLabel", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmClient_tabPageAccount {
            get {
                return ResourceManager.GetString("ParameterServerfrmClient_tabPageAccount", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmClient_tabPageAddress {
            get {
                return ResourceManager.GetString("ParameterServerfrmClient_tabPageAddress", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmClient_tabPageContact {
            get {
                return ResourceManager.GetString("ParameterServerfrmClient_tabPageContact", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmClient_tabPageGeneral {
            get {
                return ResourceManager.GetString("ParameterServerfrmClient_tabPageGeneral", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmClient_tabPageMemo {
            get {
                return ResourceManager.GetString("ParameterServerfrmClient_tabPageMemo", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmClient_TownLabel {
            get {
                return ResourceManager.GetString("ParameterServerfrmClient_TownLabel", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmConfigHistory_Advanced {
            get {
                return ResourceManager.GetString("ParameterServerfrmConfigHistory_Advanced", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmConfigHistory_Cancel {
            get {
                return ResourceManager.GetString("ParameterServerfrmConfigHistory_Cancel", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmConfigHistory_From {
            get {
                return ResourceManager.GetString("ParameterServerfrmConfigHistory_From", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmConfigHistory_InvalidTimes {
            get {
                return ResourceManager.GetString("ParameterServerfrmConfigHistory_InvalidTimes", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmConfigHistory_ParameterServerfrmConfigHistory {
            get {
                return ResourceManager.GetString("ParameterServerfrmConfigHistory_ParameterServerfrmConfigHistory", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmConfigHistory_Search {
            get {
                return ResourceManager.GetString("ParameterServerfrmConfigHistory_Search", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmConfigHistory_SearchCriteria {
            get {
                return ResourceManager.GetString("ParameterServerfrmConfigHistory_SearchCriteria", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmConfigHistory_To {
            get {
                return ResourceManager.GetString("ParameterServerfrmConfigHistory_To", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmExportConfiguration_Apply {
            get {
                return ResourceManager.GetString("ParameterServerfrmExportConfiguration_Apply", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmExportConfiguration_Cancel {
            get {
                return ResourceManager.GetString("ParameterServerfrmExportConfiguration_Cancel", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmExportConfiguration_ConfigFileNameLabel {
            get {
                return ResourceManager.GetString("ParameterServerfrmExportConfiguration_ConfigFileNameLabel", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmExportConfiguration_ExportButton {
            get {
                return ResourceManager.GetString("ParameterServerfrmExportConfiguration_ExportButton", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmExportConfiguration_NoConfigFile {
            get {
                return ResourceManager.GetString("ParameterServerfrmExportConfiguration_NoConfigFile", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmExportConfiguration_NoPath {
            get {
                return ResourceManager.GetString("ParameterServerfrmExportConfiguration_NoPath", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmExportConfiguration_ParameterServerfrmExportConfiguration {
            get {
                return ResourceManager.GetString("ParameterServerfrmExportConfiguration_ParameterServerfrmExportConfiguration", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmGeneric_Apply {
            get {
                return ResourceManager.GetString("ParameterServerfrmGeneric_Apply", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmGeneric_Cancel {
            get {
                return ResourceManager.GetString("ParameterServerfrmGeneric_Cancel", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmGeneric_Description {
            get {
                return ResourceManager.GetString("ParameterServerfrmGeneric_Description", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmGeneric_DescriptionLabel {
            get {
                return ResourceManager.GetString("ParameterServerfrmGeneric_DescriptionLabel", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmGeneric_Name {
            get {
                return ResourceManager.GetString("ParameterServerfrmGeneric_Name", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmGeneric_NameLabel {
            get {
                return ResourceManager.GetString("ParameterServerfrmGeneric_NameLabel", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmGeneric_ParameterServerfrmGeneric {
            get {
                return ResourceManager.GetString("ParameterServerfrmGeneric_ParameterServerfrmGeneric", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmGeneric_Parent {
            get {
                return ResourceManager.GetString("ParameterServerfrmGeneric_Parent", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmGeneric_ParentLabel {
            get {
                return ResourceManager.GetString("ParameterServerfrmGeneric_ParentLabel", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmGeneric_PropertiesGroup {
            get {
                return ResourceManager.GetString("ParameterServerfrmGeneric_PropertiesGroup", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmImportConfiguration_Apply {
            get {
                return ResourceManager.GetString("ParameterServerfrmImportConfiguration_Apply", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmImportConfiguration_Browse {
            get {
                return ResourceManager.GetString("ParameterServerfrmImportConfiguration_Browse", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmImportConfiguration_Cancel {
            get {
                return ResourceManager.GetString("ParameterServerfrmImportConfiguration_Cancel", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmImportConfiguration_NoPath {
            get {
                return ResourceManager.GetString("ParameterServerfrmImportConfiguration_NoPath", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmImportConfiguration_ParameterServerfrmImportConfiguration {
            get {
                return ResourceManager.GetString("ParameterServerfrmImportConfiguration_ParameterServerfrmImportConfiguration", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmImportConfiguration_SelectedFileLabel {
            get {
                return ResourceManager.GetString("ParameterServerfrmImportConfiguration_SelectedFileLabel", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmLogin_Cancel {
            get {
                return ResourceManager.GetString("ParameterServerfrmLogin_Cancel", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmLogin_OK {
            get {
                return ResourceManager.GetString("ParameterServerfrmLogin_OK", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmLogin_ParameterServerfrmLogin {
            get {
                return ResourceManager.GetString("ParameterServerfrmLogin_ParameterServerfrmLogin", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmLogin_PasswordLabel {
            get {
                return ResourceManager.GetString("ParameterServerfrmLogin_PasswordLabel", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmLogin_UsernameLabel {
            get {
                return ResourceManager.GetString("ParameterServerfrmLogin_UsernameLabel", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmPanel_Address1Label {
            get {
                return ResourceManager.GetString("ParameterServerfrmPanel_Address1Label", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmPanel_Address2Label {
            get {
                return ResourceManager.GetString("ParameterServerfrmPanel_Address2Label", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmPanel_Address3Label {
            get {
                return ResourceManager.GetString("ParameterServerfrmPanel_Address3Label", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmPanel_AddressGroupBox {
            get {
                return ResourceManager.GetString("ParameterServerfrmPanel_AddressGroupBox", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmPanel_Apply {
            get {
                return ResourceManager.GetString("ParameterServerfrmPanel_Apply", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmPanel_Cancel {
            get {
                return ResourceManager.GetString("ParameterServerfrmPanel_Cancel", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmPanel_ClientIDLabel {
            get {
                return ResourceManager.GetString("ParameterServerfrmPanel_ClientIDLabel", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmPanel_CountryLabel {
            get {
                return ResourceManager.GetString("ParameterServerfrmPanel_CountryLabel", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmPanel_CurrentConfigLabel {
            get {
                return ResourceManager.GetString("ParameterServerfrmPanel_CurrentConfigLabel", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmPanel_DetailGroupBox {
            get {
                return ResourceManager.GetString("ParameterServerfrmPanel_DetailGroupBox", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmPanel_EndWindowLabel {
            get {
                return ResourceManager.GetString("ParameterServerfrmPanel_EndWindowLabel", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmPanel_FirmwareVersionLabel {
            get {
                return ResourceManager.GetString("ParameterServerfrmPanel_FirmwareVersionLabel", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmPanel_GeneralDescriptionLabel {
            get {
                return ResourceManager.GetString("ParameterServerfrmPanel_GeneralDescriptionLabel", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmPanel_GeneralGroupBox {
            get {
                return ResourceManager.GetString("ParameterServerfrmPanel_GeneralGroupBox", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmPanel_GeneralNameLabel {
            get {
                return ResourceManager.GetString("ParameterServerfrmPanel_GeneralNameLabel", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmPanel_GeneralParentLabel {
            get {
                return ResourceManager.GetString("ParameterServerfrmPanel_GeneralParentLabel", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmPanel_InstallationLabel {
            get {
                return ResourceManager.GetString("ParameterServerfrmPanel_InstallationLabel", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmPanel_IPAddressLabel {
            get {
                return ResourceManager.GetString("ParameterServerfrmPanel_IPAddressLabel", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmPanel_LastEventLabel {
            get {
                return ResourceManager.GetString("ParameterServerfrmPanel_LastEventLabel", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmPanel_MemoGroupBox {
            get {
                return ResourceManager.GetString("ParameterServerfrmPanel_MemoGroupBox", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmPanel_NameLabel {
            get {
                return ResourceManager.GetString("ParameterServerfrmPanel_NameLabel", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmPanel_NotesLabel {
            get {
                return ResourceManager.GetString("ParameterServerfrmPanel_NotesLabel", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmPanel_OnSiteLocationLabel {
            get {
                return ResourceManager.GetString("ParameterServerfrmPanel_OnSiteLocationLabel", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmPanel_ParameterServerfrmPanel {
            get {
                return ResourceManager.GetString("ParameterServerfrmPanel_ParameterServerfrmPanel", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmPanel_PasswordLabel {
            get {
                return ResourceManager.GetString("ParameterServerfrmPanel_PasswordLabel", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmPanel_PhoneNumber1Label {
            get {
                return ResourceManager.GetString("ParameterServerfrmPanel_PhoneNumber1Label", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmPanel_PhoneNumber2Label {
            get {
                return ResourceManager.GetString("ParameterServerfrmPanel_PhoneNumber2Label", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmPanel_PortError {
            get {
                return ResourceManager.GetString("ParameterServerfrmPanel_PortError", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmPanel_PortLabel {
            get {
                return ResourceManager.GetString("ParameterServerfrmPanel_PortLabel", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmPanel_PostCodeLabel {
            get {
                return ResourceManager.GetString("ParameterServerfrmPanel_PostCodeLabel", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmPanel_ServiceCompanyLabel {
            get {
                return ResourceManager.GetString("ParameterServerfrmPanel_ServiceCompanyLabel", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmPanel_StartWindowLabel {
            get {
                return ResourceManager.GetString("ParameterServerfrmPanel_StartWindowLabel", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmPanel_tabPageAddress {
            get {
                return ResourceManager.GetString("ParameterServerfrmPanel_tabPageAddress", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmPanel_tabPageDetail {
            get {
                return ResourceManager.GetString("ParameterServerfrmPanel_tabPageDetail", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmPanel_tabPageGeneral {
            get {
                return ResourceManager.GetString("ParameterServerfrmPanel_tabPageGeneral", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmPanel_tabPageMemo {
            get {
                return ResourceManager.GetString("ParameterServerfrmPanel_tabPageMemo", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmPanel_TimeSyncCheckBox {
            get {
                return ResourceManager.GetString("ParameterServerfrmPanel_TimeSyncCheckBox", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmPanel_TimeZoneLabel {
            get {
                return ResourceManager.GetString("ParameterServerfrmPanel_TimeZoneLabel", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmPanel_TownLabel {
            get {
                return ResourceManager.GetString("ParameterServerfrmPanel_TownLabel", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmPanel_TypeLabel {
            get {
                return ResourceManager.GetString("ParameterServerfrmPanel_TypeLabel", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmUsers_AccessLevelLabel {
            get {
                return ResourceManager.GetString("ParameterServerfrmUsers_AccessLevelLabel", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmUsers_ActiveLabel {
            get {
                return ResourceManager.GetString("ParameterServerfrmUsers_ActiveLabel", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmUsers_Cancel {
            get {
                return ResourceManager.GetString("ParameterServerfrmUsers_Cancel", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmUsers_ContactNoLabel {
            get {
                return ResourceManager.GetString("ParameterServerfrmUsers_ContactNoLabel", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmUsers_DepartmentLabel {
            get {
                return ResourceManager.GetString("ParameterServerfrmUsers_DepartmentLabel", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmUsers_EmailLabel {
            get {
                return ResourceManager.GetString("ParameterServerfrmUsers_EmailLabel", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmUsers_FullnameLabel {
            get {
                return ResourceManager.GetString("ParameterServerfrmUsers_FullnameLabel", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmUsers_FullnameMandatory {
            get {
                return ResourceManager.GetString("ParameterServerfrmUsers_FullnameMandatory", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmUsers_Mandatory {
            get {
                return ResourceManager.GetString("ParameterServerfrmUsers_Mandatory", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmUsers_NoFullName {
            get {
                return ResourceManager.GetString("ParameterServerfrmUsers_NoFullName", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmUsers_NoPassword {
            get {
                return ResourceManager.GetString("ParameterServerfrmUsers_NoPassword", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmUsers_NoUser {
            get {
                return ResourceManager.GetString("ParameterServerfrmUsers_NoUser", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmUsers_OK {
            get {
                return ResourceManager.GetString("ParameterServerfrmUsers_OK", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmUsers_ParameterServerfrmUsers {
            get {
                return ResourceManager.GetString("ParameterServerfrmUsers_ParameterServerfrmUsers", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmUsers_PasswordChangeDate {
            get {
                return ResourceManager.GetString("ParameterServerfrmUsers_PasswordChangeDate", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmUsers_PasswordLabel {
            get {
                return ResourceManager.GetString("ParameterServerfrmUsers_PasswordLabel", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmUsers_PasswordMandatory {
            get {
                return ResourceManager.GetString("ParameterServerfrmUsers_PasswordMandatory", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmUsers_tabPageNotes {
            get {
                return ResourceManager.GetString("ParameterServerfrmUsers_tabPageNotes", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmUsers_tabPageTime {
            get {
                return ResourceManager.GetString("ParameterServerfrmUsers_tabPageTime", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmUsers_tabPageUserDetails {
            get {
                return ResourceManager.GetString("ParameterServerfrmUsers_tabPageUserDetails", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmUsers_TitleAddUsers {
            get {
                return ResourceManager.GetString("ParameterServerfrmUsers_TitleAddUsers", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmUsers_TitleDeleteUser {
            get {
                return ResourceManager.GetString("ParameterServerfrmUsers_TitleDeleteUser", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmUsers_TitleLabel {
            get {
                return ResourceManager.GetString("ParameterServerfrmUsers_TitleLabel", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmUsers_TitleViewEditUsers {
            get {
                return ResourceManager.GetString("ParameterServerfrmUsers_TitleViewEditUsers", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmUsers_UserLabel {
            get {
                return ResourceManager.GetString("ParameterServerfrmUsers_UserLabel", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmUsers_UsernameLabel {
            get {
                return ResourceManager.GetString("ParameterServerfrmUsers_UsernameLabel", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmUsers_UsernameMandatory {
            get {
                return ResourceManager.GetString("ParameterServerfrmUsers_UsernameMandatory", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmUsers_ValidFromLabel {
            get {
                return ResourceManager.GetString("ParameterServerfrmUsers_ValidFromLabel", resourceCulture);
            }
        }
        
        internal static string ParameterServerfrmUsers_ValidToLabel {
            get {
                return ResourceManager.GetString("ParameterServerfrmUsers_ValidToLabel", resourceCulture);
            }
        }
        
        internal static string ParameteterServerfrmServiceCompany_AccountGroup {
            get {
                return ResourceManager.GetString("ParameteterServerfrmServiceCompany_AccountGroup", resourceCulture);
            }
        }
        
        internal static string ParameteterServerfrmServiceCompany_Address1Label {
            get {
                return ResourceManager.GetString("ParameteterServerfrmServiceCompany_Address1Label", resourceCulture);
            }
        }
        
        internal static string ParameteterServerfrmServiceCompany_Address2Label {
            get {
                return ResourceManager.GetString("ParameteterServerfrmServiceCompany_Address2Label", resourceCulture);
            }
        }
        
        internal static string ParameteterServerfrmServiceCompany_Address3Label {
            get {
                return ResourceManager.GetString("ParameteterServerfrmServiceCompany_Address3Label", resourceCulture);
            }
        }
        
        internal static string ParameteterServerfrmServiceCompany_AddressGroup {
            get {
                return ResourceManager.GetString("ParameteterServerfrmServiceCompany_AddressGroup", resourceCulture);
            }
        }
        
        internal static string ParameteterServerfrmServiceCompany_Apply {
            get {
                return ResourceManager.GetString("ParameteterServerfrmServiceCompany_Apply", resourceCulture);
            }
        }
        
        internal static string ParameteterServerfrmServiceCompany_BrowseButton {
            get {
                return ResourceManager.GetString("ParameteterServerfrmServiceCompany_BrowseButton", resourceCulture);
            }
        }
        
        internal static string ParameteterServerfrmServiceCompany_Cancel {
            get {
                return ResourceManager.GetString("ParameteterServerfrmServiceCompany_Cancel", resourceCulture);
            }
        }
        
        internal static string ParameteterServerfrmServiceCompany_CompanyIDLabel {
            get {
                return ResourceManager.GetString("ParameteterServerfrmServiceCompany_CompanyIDLabel", resourceCulture);
            }
        }
        
        internal static string ParameteterServerfrmServiceCompany_CompanyLogoLabel {
            get {
                return ResourceManager.GetString("ParameteterServerfrmServiceCompany_CompanyLogoLabel", resourceCulture);
            }
        }
        
        internal static string ParameteterServerfrmServiceCompany_CompanyNameLabel {
            get {
                return ResourceManager.GetString("ParameteterServerfrmServiceCompany_CompanyNameLabel", resourceCulture);
            }
        }
        
        internal static string ParameteterServerfrmServiceCompany_CountryLabel {
            get {
                return ResourceManager.GetString("ParameteterServerfrmServiceCompany_CountryLabel", resourceCulture);
            }
        }
        
        internal static string ParameteterServerfrmServiceCompany_DescriptionLabel {
            get {
                return ResourceManager.GetString("ParameteterServerfrmServiceCompany_DescriptionLabel", resourceCulture);
            }
        }
        
        internal static string ParameteterServerfrmServiceCompany_EmailLabel {
            get {
                return ResourceManager.GetString("ParameteterServerfrmServiceCompany_EmailLabel", resourceCulture);
            }
        }
        
        internal static string ParameteterServerfrmServiceCompany_FaxLabel {
            get {
                return ResourceManager.GetString("ParameteterServerfrmServiceCompany_FaxLabel", resourceCulture);
            }
        }
        
        internal static string ParameteterServerfrmServiceCompany_GeneralGroup {
            get {
                return ResourceManager.GetString("ParameteterServerfrmServiceCompany_GeneralGroup", resourceCulture);
            }
        }
        
        internal static string ParameteterServerfrmServiceCompany_MemoGroup {
            get {
                return ResourceManager.GetString("ParameteterServerfrmServiceCompany_MemoGroup", resourceCulture);
            }
        }
        
        internal static string ParameteterServerfrmServiceCompany_NameLabel {
            get {
                return ResourceManager.GetString("ParameteterServerfrmServiceCompany_NameLabel", resourceCulture);
            }
        }
        
        internal static string ParameteterServerfrmServiceCompany_NotesLabel {
            get {
                return ResourceManager.GetString("ParameteterServerfrmServiceCompany_NotesLabel", resourceCulture);
            }
        }
        
        internal static string ParameteterServerfrmServiceCompany_ParameteterServerfrmServiceCompany {
            get {
                return ResourceManager.GetString("ParameteterServerfrmServiceCompany_ParameteterServerfrmServiceCompany", resourceCulture);
            }
        }
        
        internal static string ParameteterServerfrmServiceCompany_ParentLabel {
            get {
                return ResourceManager.GetString("ParameteterServerfrmServiceCompany_ParentLabel", resourceCulture);
            }
        }
        
        internal static string ParameteterServerfrmServiceCompany_PhoneLabel {
            get {
                return ResourceManager.GetString("ParameteterServerfrmServiceCompany_PhoneLabel", resourceCulture);
            }
        }
        
        internal static string ParameteterServerfrmServiceCompany_PostCodeLabel {
            get {
                return ResourceManager.GetString("ParameteterServerfrmServiceCompany_PostCodeLabel", resourceCulture);
            }
        }
        
        internal static string ParameteterServerfrmServiceCompany_tabPageAddress {
            get {
                return ResourceManager.GetString("ParameteterServerfrmServiceCompany_tabPageAddress", resourceCulture);
            }
        }
        
        internal static string ParameteterServerfrmServiceCompany_tabPageGeneral {
            get {
                return ResourceManager.GetString("ParameteterServerfrmServiceCompany_tabPageGeneral", resourceCulture);
            }
        }
        
        internal static string ParameteterServerfrmServiceCompany_tabPageID {
            get {
                return ResourceManager.GetString("ParameteterServerfrmServiceCompany_tabPageID", resourceCulture);
            }
        }
        
        internal static string ParameteterServerfrmServiceCompany_tabPageMemo {
            get {
                return ResourceManager.GetString("ParameteterServerfrmServiceCompany_tabPageMemo", resourceCulture);
            }
        }
        
        internal static string ParameteterServerfrmServiceCompany_TownLabel {
            get {
                return ResourceManager.GetString("ParameteterServerfrmServiceCompany_TownLabel", resourceCulture);
            }
        }
        
        internal static string ParameteterServerfrmWebBrowser_ParameteterServerfrmWebBrowser {
            get {
                return ResourceManager.GetString("ParameteterServerfrmWebBrowser_ParameteterServerfrmWebBrowser", resourceCulture);
            }
        }
    }
}
