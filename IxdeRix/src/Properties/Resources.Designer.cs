namespace IxdeRix.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (resourceMan == null) {
                    resourceMan = new global::System.Resources.ResourceManager("IxdeRix.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string Access {
            get {
                return ResourceManager.GetString("Access", resourceCulture);
            }
        }
        
        public static string Activate_streaming {
            get {
                return ResourceManager.GetString("Activate_streaming", resourceCulture);
            }
        }
        
        public static string Adaptive {
            get {
                return ResourceManager.GetString("Adaptive", resourceCulture);
            }
        }
        
        public static string Add_a_marker_when_recording {
            get {
                return ResourceManager.GetString("Add_a_marker_when_recording", resourceCulture);
            }
        }
        
        public static string Add_Marker {
            get {
                return ResourceManager.GetString("Add_Marker", resourceCulture);
            }
        }
        
        public static string Advanced {
            get {
                return ResourceManager.GetString("Advanced", resourceCulture);
            }
        }
        
        public static string ADVANCED_U {
            get {
                return ResourceManager.GetString("ADVANCED_U", resourceCulture);
            }
        }
        
        public static string An_error_has_occurred {
            get {
                return ResourceManager.GetString("An_error_has_occurred", resourceCulture);
            }
        }
        
        public static string ANOTHER_TIME_U {
            get {
                return ResourceManager.GetString("ANOTHER_TIME_U", resourceCulture);
            }
        }
        
        public static string APPLICATION_SETTINGS_U {
            get {
                return ResourceManager.GetString("APPLICATION_SETTINGS_U", resourceCulture);
            }
        }
        
        public static string Attention {
            get {
                return ResourceManager.GetString("Attention", resourceCulture);
            }
        }
        
        public static string Attributions_and_Licences {
            get {
                return ResourceManager.GetString("Attributions_and_Licences", resourceCulture);
            }
        }
        
        public static string Attributions_and_Licences_for {
            get {
                return ResourceManager.GetString("Attributions_and_Licences_for", resourceCulture);
            }
        }
        
        public static string Attributions_txt {
            get {
                return ResourceManager.GetString("Attributions_txt", resourceCulture);
            }
        }
        
        public static string AUDIO {
            get {
                return ResourceManager.GetString("AUDIO", resourceCulture);
            }
        }
        
        public static string Audio_c {
            get {
                return ResourceManager.GetString("Audio_c", resourceCulture);
            }
        }
        
        public static string Auto_save_edits {
            get {
                return ResourceManager.GetString("Auto_save_edits", resourceCulture);
            }
        }
        
        public static string Automatically_adjusts_to_match_bandwidth_availability {
            get {
                return ResourceManager.GetString("Automatically_adjusts_to_match_bandwidth_availability", resourceCulture);
            }
        }
        
        public static string BACK_TO_FBX_U {
            get {
                return ResourceManager.GetString("BACK_TO_FBX_U", resourceCulture);
            }
        }
        
        public static string Background {
            get {
                return ResourceManager.GetString("Background", resourceCulture);
            }
        }
        
        public static string Background_will_be_reset_to_default {
            get {
                return ResourceManager.GetString("Background_will_be_reset_to_default", resourceCulture);
            }
        }
        
        public static string Been_given_a_code_by_friend {
            get {
                return ResourceManager.GetString("Been_given_a_code_by_friend", resourceCulture);
            }
        }
        
        public static string Beta_restriction {
            get {
                return ResourceManager.GetString("Beta_restriction", resourceCulture);
            }
        }
        
        public static string Beta_System_sounds {
            get {
                return ResourceManager.GetString("Beta_System_sounds", resourceCulture);
            }
        }
        
        public static string Better_quality_higher_CPU_usage {
            get {
                return ResourceManager.GetString("Better_quality_higher_CPU_usage", resourceCulture);
            }
        }
        
        public static string Bitrate {
            get {
                return ResourceManager.GetString("Bitrate", resourceCulture);
            }
        }
        
        public static string Browser_didnt_open {
            get {
                return ResourceManager.GetString("Browser_didnt_open", resourceCulture);
            }
        }
        
        public static string Bullet_time_best {
            get {
                return ResourceManager.GetString("Bullet_time_best", resourceCulture);
            }
        }
        
        public static string Bullet_time_simple {
            get {
                return ResourceManager.GetString("Bullet_time_simple", resourceCulture);
            }
        }
        
        public static string Can_you_tell_us_about {
            get {
                return ResourceManager.GetString("Can_you_tell_us_about", resourceCulture);
            }
        }
        
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        public static string CANCEL_U {
            get {
                return ResourceManager.GetString("CANCEL_U", resourceCulture);
            }
        }
        
        public static string CAPTURE_MODE_U {
            get {
                return ResourceManager.GetString("CAPTURE_MODE_U", resourceCulture);
            }
        }
        
        public static string Capture_stretched_resolutions_and_remove_black_bars {
            get {
                return ResourceManager.GetString("Capture_stretched_resolutions_and_remove_black_bars", resourceCulture);
            }
        }
        
        public static string CAPTURE_U {
            get {
                return ResourceManager.GetString("CAPTURE_U", resourceCulture);
            }
        }
        
        public static string CHANGE {
            get {
                return ResourceManager.GetString("CHANGE", resourceCulture);
            }
        }
        
        public static string Change_account {
            get {
                return ResourceManager.GetString("Change_account", resourceCulture);
            }
        }
        
        public static string CHANGE_ACCOUNT_U {
            get {
                return ResourceManager.GetString("CHANGE_ACCOUNT_U", resourceCulture);
            }
        }
        
        public static string Clicking_X_on_the_main_window {
            get {
                return ResourceManager.GetString("Clicking_X_on_the_main_window", resourceCulture);
            }
        }
        
        public static string Clips {
            get {
                return ResourceManager.GetString("Clips", resourceCulture);
            }
        }
        
        public static string Clips_hotkey_c {
            get {
                return ResourceManager.GetString("Clips_hotkey_c", resourceCulture);
            }
        }
        
        public static string CLIPS_U {
            get {
                return ResourceManager.GetString("CLIPS_U", resourceCulture);
            }
        }
        
        public static string Close_as_many_applications {
            get {
                return ResourceManager.GetString("Close_as_many_applications", resourceCulture);
            }
        }
        
        public static string CLOSE_FBX_U {
            get {
                return ResourceManager.GetString("CLOSE_FBX_U", resourceCulture);
            }
        }
        
        public static string CLOSE_U {
            get {
                return ResourceManager.GetString("CLOSE_U", resourceCulture);
            }
        }
        
        public static string Configure {
            get {
                return ResourceManager.GetString("Configure", resourceCulture);
            }
        }
        
        public static string Connecting_to_FBX_server_please_wait_d {
            get {
                return ResourceManager.GetString("Connecting_to_FBX_server_please_wait_d", resourceCulture);
            }
        }
        
        public static string ConstantFrameRateDummyFrames {
            get {
                return ResourceManager.GetString("ConstantFrameRateDummyFrames", resourceCulture);
            }
        }
        
        public static string ConstantFrameRateFullFrames {
            get {
                return ResourceManager.GetString("ConstantFrameRateFullFrames", resourceCulture);
            }
        }
        
        public static string Copy_to_Clipboard {
            get {
                return ResourceManager.GetString("Copy_to_Clipboard", resourceCulture);
            }
        }
        
        public static string COPY_URL_U {
            get {
                return ResourceManager.GetString("COPY_URL_U", resourceCulture);
            }
        }
        
        public static string Crop_the_top {
            get {
                return ResourceManager.GetString("Crop_the_top", resourceCulture);
            }
        }
        
        public static string Cursor {
            get {
                return ResourceManager.GetString("Cursor", resourceCulture);
            }
        }
        
        public static string CURSOR_RECORDING {
            get {
                return ResourceManager.GetString("CURSOR_RECORDING", resourceCulture);
            }
        }
        
        public static string CursorDescription {
            get {
                return ResourceManager.GetString("CursorDescription", resourceCulture);
            }
        }
        
        public static string CursorRecording_Always_record_the_cursor {
            get {
                return ResourceManager.GetString("CursorRecording_Always_record_the_cursor", resourceCulture);
            }
        }
        
        public static string CursorRecording_Never_record_the_cursor {
            get {
                return ResourceManager.GetString("CursorRecording_Never_record_the_cursor", resourceCulture);
            }
        }
        
        public static string CursorRecording_Use_automatic_cursor_recording {
            get {
                return ResourceManager.GetString("CursorRecording_Use_automatic_cursor_recording", resourceCulture);
            }
        }
        
        public static string Custom {
            get {
                return ResourceManager.GetString("Custom", resourceCulture);
            }
        }
        
        public static string Custom_Background {
            get {
                return ResourceManager.GetString("Custom_Background", resourceCulture);
            }
        }
        
        public static string CUSTOMIZE_FBX {
            get {
                return ResourceManager.GetString("CUSTOMIZE_FBX", resourceCulture);
            }
        }
        
        public static string Debug {
            get {
                return ResourceManager.GetString("Debug", resourceCulture);
            }
        }
        
        public static string Default {
            get {
                return ResourceManager.GetString("Default", resourceCulture);
            }
        }
        
        public static string Default_Movie_Title {
            get {
                return ResourceManager.GetString("Default_Movie_Title", resourceCulture);
            }
        }
        
        public static string Default_Screenshot_Title {
            get {
                return ResourceManager.GetString("Default_Screenshot_Title", resourceCulture);
            }
        }
        
        public static string Delete_recording_file {
            get {
                return ResourceManager.GetString("Delete_recording_file", resourceCulture);
            }
        }
        
        public static string Delete_screenshot {
            get {
                return ResourceManager.GetString("Delete_screenshot", resourceCulture);
            }
        }
        
        public static string DELETE_U {
            get {
                return ResourceManager.GetString("DELETE_U", resourceCulture);
            }
        }
        
        public static string Description {
            get {
                return ResourceManager.GetString("Description", resourceCulture);
            }
        }
        
        public static string Desktop {
            get {
                return ResourceManager.GetString("Desktop", resourceCulture);
            }
        }
        
        public static string Dialog_mp4_filter {
            get {
                return ResourceManager.GetString("Dialog_mp4_filter", resourceCulture);
            }
        }
        
        public static string DiskSpaceLimitDescription {
            get {
                return ResourceManager.GetString("DiskSpaceLimitDescription", resourceCulture);
            }
        }
        
        public static string DiskSpaceLimitWarning {
            get {
                return ResourceManager.GetString("DiskSpaceLimitWarning", resourceCulture);
            }
        }
        
        public static string Do_this_automatically_next_time {
            get {
                return ResourceManager.GetString("Do_this_automatically_next_time", resourceCulture);
            }
        }
        
        public static string Do_this_next_time_without_asking_me {
            get {
                return ResourceManager.GetString("Do_this_next_time_without_asking_me", resourceCulture);
            }
        }
        
        public static string Do_you_want_X_to {
            get {
                return ResourceManager.GetString("Do_you_want_X_to", resourceCulture);
            }
        }
        
        public static string Done {
            get {
                return ResourceManager.GetString("Done", resourceCulture);
            }
        }
        
        public static string Dont_ask_me_this_next_time {
            get {
                return ResourceManager.GetString("Dont_ask_me_this_next_time", resourceCulture);
            }
        }
        
        public static string Download_x264 {
            get {
                return ResourceManager.GetString("Download_x264", resourceCulture);
            }
        }
        
        public static string Downloading_x264_d {
            get {
                return ResourceManager.GetString("Downloading_x264_d", resourceCulture);
            }
        }
        
        public static string EDIT_U {
            get {
                return ResourceManager.GetString("EDIT_U", resourceCulture);
            }
        }
        
        public static string EDITING_U {
            get {
                return ResourceManager.GetString("EDITING_U", resourceCulture);
            }
        }
        
        public static string Enable_Chrome_Recording {
            get {
                return ResourceManager.GetString("Enable_Chrome_Recording", resourceCulture);
            }
        }
        
        public static string Enable_Crome_text {
            get {
                return ResourceManager.GetString("Enable_Crome_text", resourceCulture);
            }
        }
        
        public static string Encoder {
            get {
                return ResourceManager.GetString("Encoder", resourceCulture);
            }
        }
        
        public static string Exit {
            get {
                return ResourceManager.GetString("Exit", resourceCulture);
            }
        }
        
        public static string EXIT_FBX_U {
            get {
                return ResourceManager.GetString("EXIT_FBX_U", resourceCulture);
            }
        }
        
        public static string Exits_FBX {
            get {
                return ResourceManager.GetString("Exits_FBX", resourceCulture);
            }
        }
        
        public static string Expiring {
            get {
                return ResourceManager.GetString("Expiring", resourceCulture);
            }
        }
        
        public static string Export_mp4_filter {
            get {
                return ResourceManager.GetString("Export_mp4_filter", resourceCulture);
            }
        }
        
        public static string Export_to_MP4 {
            get {
                return ResourceManager.GetString("Export_to_MP4", resourceCulture);
            }
        }
        
        public static string Exporting_to_MP4 {
            get {
                return ResourceManager.GetString("Exporting_to_MP4", resourceCulture);
            }
        }
        
        public static string Failed_connecting_server {
            get {
                return ResourceManager.GetString("Failed_connecting_server", resourceCulture);
            }
        }
        
        public static string Failed_copy_file {
            get {
                return ResourceManager.GetString("Failed_copy_file", resourceCulture);
            }
        }
        
        public static string Failed_exporting_video {
            get {
                return ResourceManager.GetString("Failed_exporting_video", resourceCulture);
            }
        }
        
        public static string Failed_initializing_webcam {
            get {
                return ResourceManager.GetString("Failed_initializing_webcam", resourceCulture);
            }
        }
        
        public static string Failed_loading_image_file {
            get {
                return ResourceManager.GetString("Failed_loading_image_file", resourceCulture);
            }
        }
        
        public static string Failed_loading_video {
            get {
                return ResourceManager.GetString("Failed_loading_video", resourceCulture);
            }
        }
        
        public static string Failed_sending_feedback {
            get {
                return ResourceManager.GetString("Failed_sending_feedback", resourceCulture);
            }
        }
        
        public static string Failed_to_authenticate {
            get {
                return ResourceManager.GetString("Failed_to_authenticate", resourceCulture);
            }
        }
        
        public static string Failed_to_connect {
            get {
                return ResourceManager.GetString("Failed_to_connect", resourceCulture);
            }
        }
        
        public static string Failed_uploading_video {
            get {
                return ResourceManager.GetString("Failed_uploading_video", resourceCulture);
            }
        }
        
        public static string FBX_10MINS_RESTRICTION_U {
            get {
                return ResourceManager.GetString("FBX_10MINS_RESTRICTION_U", resourceCulture);
            }
        }
        
        public static string FBX_could_not_setup_streaming {
            get {
                return ResourceManager.GetString("FBX_could_not_setup_streaming", resourceCulture);
            }
        }
        
        public static string FBX_didnt_record {
            get {
                return ResourceManager.GetString("FBX_didnt_record", resourceCulture);
            }
        }
        
        public static string FBX_is_ready {
            get {
                return ResourceManager.GetString("FBX_is_ready", resourceCulture);
            }
        }
        
        public static string FBX_IS_RECORDING_U {
            get {
                return ResourceManager.GetString("FBX_IS_RECORDING_U", resourceCulture);
            }
        }
        
        public static string FBX_is_yours_forever {
            get {
                return ResourceManager.GetString("FBX_is_yours_forever", resourceCulture);
            }
        }
        
        public static string FBX_Login {
            get {
                return ResourceManager.GetString("FBX_Login", resourceCulture);
            }
        }
        
        public static string FBX_stopped_recording_insufficient_free_disk_space {
            get {
                return ResourceManager.GetString("FBX_stopped_recording_insufficient_free_disk_space", resourceCulture);
            }
        }
        
        public static string FBX_will_minimize_to_the_tray {
            get {
                return ResourceManager.GetString("FBX_will_minimize_to_the_tray", resourceCulture);
            }
        }
        
        public static string FBX_will_minimize_to_the_tray_while_recording {
            get {
                return ResourceManager.GetString("FBX_will_minimize_to_the_tray_while_recording", resourceCulture);
            }
        }
        
        public static string FBX_will_save_the_last {
            get {
                return ResourceManager.GetString("FBX_will_save_the_last", resourceCulture);
            }
        }
        
        public static string Feedback {
            get {
                return ResourceManager.GetString("Feedback", resourceCulture);
            }
        }
        
        public static string FEEDBACK_QUESTIONS_U {
            get {
                return ResourceManager.GetString("FEEDBACK_QUESTIONS_U", resourceCulture);
            }
        }
        
        public static string FEEDBACK_U {
            get {
                return ResourceManager.GetString("FEEDBACK_U", resourceCulture);
            }
        }
        
        public static string File_not_found_c {
            get {
                return ResourceManager.GetString("File_not_found_c", resourceCulture);
            }
        }
        
        public static string Fixed {
            get {
                return ResourceManager.GetString("Fixed", resourceCulture);
            }
        }
        
        public static string FOLDER_U {
            get {
                return ResourceManager.GetString("FOLDER_U", resourceCulture);
            }
        }
        
        public static string FOLDERS_U {
            get {
                return ResourceManager.GetString("FOLDERS_U", resourceCulture);
            }
        }
        
        public static string For_windowed_games_if_you_switch_away {
            get {
                return ResourceManager.GetString("For_windowed_games_if_you_switch_away", resourceCulture);
            }
        }
        
        public static string Format_c {
            get {
                return ResourceManager.GetString("Format_c", resourceCulture);
            }
        }
        
        public static string Forums {
            get {
                return ResourceManager.GetString("Forums", resourceCulture);
            }
        }
        
        public static string FPS {
            get {
                return ResourceManager.GetString("FPS", resourceCulture);
            }
        }
        
        public static string FrameRateMode {
            get {
                return ResourceManager.GetString("FrameRateMode", resourceCulture);
            }
        }
        
        public static string Friends {
            get {
                return ResourceManager.GetString("Friends", resourceCulture);
            }
        }
        
        public static string Fullscreen {
            get {
                return ResourceManager.GetString("Fullscreen", resourceCulture);
            }
        }
        
        public static string Fullscreen_dual_GPU_warning_1 {
            get {
                return ResourceManager.GetString("Fullscreen_dual_GPU_warning_1", resourceCulture);
            }
        }
        
        public static string Fullscreen_dual_GPU_warning_2 {
            get {
                return ResourceManager.GetString("Fullscreen_dual_GPU_warning_2", resourceCulture);
            }
        }
        
        public static string Game {
            get {
                return ResourceManager.GetString("Game", resourceCulture);
            }
        }
        
        public static string Game_sound_only {
            get {
                return ResourceManager.GetString("Game_sound_only", resourceCulture);
            }
        }
        
        public static string Games {
            get {
                return ResourceManager.GetString("Games", resourceCulture);
            }
        }
        
        public static string GameSwitching_continue {
            get {
                return ResourceManager.GetString("GameSwitching_continue", resourceCulture);
            }
        }
        
        public static string GameSwitching_pause {
            get {
                return ResourceManager.GetString("GameSwitching_pause", resourceCulture);
            }
        }
        
        public static string GameSwitching_stop {
            get {
                return ResourceManager.GetString("GameSwitching_stop", resourceCulture);
            }
        }
        
        public static string Gb {
            get {
                return ResourceManager.GetString("Gb", resourceCulture);
            }
        }
        
        public static string GENERAL_U {
            get {
                return ResourceManager.GetString("GENERAL_U", resourceCulture);
            }
        }
        
        public static string GET_FBX_FOR_FREE_U {
            get {
                return ResourceManager.GetString("GET_FBX_FOR_FREE_U", resourceCulture);
            }
        }
        
        public static string Getting_FBX_login_from_server_d {
            get {
                return ResourceManager.GetString("Getting_FBX_login_from_server_d", resourceCulture);
            }
        }
        
        public static string Getting_permission_from_d {
            get {
                return ResourceManager.GetString("Getting_permission_from_d", resourceCulture);
            }
        }
        
        public static string Getting_ready_d {
            get {
                return ResourceManager.GetString("Getting_ready_d", resourceCulture);
            }
        }
        
        public static string Give_the_code_below_to_your_friend {
            get {
                return ResourceManager.GetString("Give_the_code_below_to_your_friend", resourceCulture);
            }
        }
        
        public static string GO_TO_SETTINGS_U {
            get {
                return ResourceManager.GetString("GO_TO_SETTINGS_U", resourceCulture);
            }
        }
        
        public static string Go_to_the_Support_HQ {
            get {
                return ResourceManager.GetString("Go_to_the_Support_HQ", resourceCulture);
            }
        }
        
        public static string GOP_Length {
            get {
                return ResourceManager.GetString("GOP_Length", resourceCulture);
            }
        }
        
        public static string Guest {
            get {
                return ResourceManager.GetString("Guest", resourceCulture);
            }
        }
        
        public static string hardware_accelerated {
            get {
                return ResourceManager.GetString("hardware_accelerated", resourceCulture);
            }
        }
        
        public static string Hi_feedback_text {
            get {
                return ResourceManager.GetString("Hi_feedback_text", resourceCulture);
            }
        }

        public static string Hide_overlay_for_players
        {
            get {
                return ResourceManager.GetString("Hide_overlay_for_players", resourceCulture);
            }
        }

        public static string Hide_Overlay_HUD {
            get {
                return ResourceManager.GetString("Hide_Overlay_HUD", resourceCulture);
            }
        }
        
        public static string HOME_U {
            get {
                return ResourceManager.GetString("HOME_U", resourceCulture);
            }
        }
        
        public static string hotkey_and_you_see {
            get {
                return ResourceManager.GetString("hotkey_and_you_see", resourceCulture);
            }
        }
        
        public static string Hotkeys {
            get {
                return ResourceManager.GetString("Hotkeys", resourceCulture);
            }
        }
        
        public static string Hotkeys_description_c {
            get {
                return ResourceManager.GetString("Hotkeys_description_c", resourceCulture);
            }
        }
        
        public static string HOTKEYS_U {
            get {
                return ResourceManager.GetString("HOTKEYS_U", resourceCulture);
            }
        }
        
        public static string How_To_Record {
            get {
                return ResourceManager.GetString("How_To_Record", resourceCulture);
            }
        }
        
        public static string HUD {
            get {
                return ResourceManager.GetString("HUD", resourceCulture);
            }
        }
        
        public static string HUD_Show_FPS {
            get {
                return ResourceManager.GetString("HUD_Show_FPS", resourceCulture);
            }
        }
        
        public static string HUD_show_info {
            get {
                return ResourceManager.GetString("HUD_show_info", resourceCulture);
            }
        }
        
        public static string HUD_Show_RecordingDuration {
            get {
                return ResourceManager.GetString("HUD_Show_RecordingDuration", resourceCulture);
            }
        }
        
        public static string HUD_Show_shortcut_reminder {
            get {
                return ResourceManager.GetString("HUD_Show_shortcut_reminder", resourceCulture);
            }
        }
        
        public static string HUD_Show_WebcamAndMic {
            get {
                return ResourceManager.GetString("HUD_Show_WebcamAndMic", resourceCulture);
            }
        }
        
        public static string HUD_visible_in_recording {
            get {
                return ResourceManager.GetString("HUD_visible_in_recording", resourceCulture);
            }
        }

        public static string I_couldnt_figured_out_how_to_record {
            get {
                return ResourceManager.GetString("I_couldnt_figured_out_how_to_record", resourceCulture);
            }
        }
        
        public static string I_didnt_want_to_make_a_recording {
            get {
                return ResourceManager.GetString("I_didnt_want_to_make_a_recording", resourceCulture);
            }
        }
        
        public static string I_tried_but_the_overlay {
            get {
                return ResourceManager.GetString("I_tried_but_the_overlay", resourceCulture);
            }
        }
        
        public static string Image {
            get {
                return ResourceManager.GetString("Image", resourceCulture);
            }
        }
        
        public static string Image_Dialog_Filter {
            get {
                return ResourceManager.GetString("Image_Dialog_Filter", resourceCulture);
            }
        }
        
        public static string Improve_recording_performance {
            get {
                return ResourceManager.GetString("Improve_recording_performance", resourceCulture);
            }
        }
        
        public static string Improved_compatibility {
            get {
                return ResourceManager.GetString("Improved_compatibility", resourceCulture);
            }
        }
        
        public static string in_the_Player {
            get {
                return ResourceManager.GetString("in_the_Player", resourceCulture);
            }
        }
        
        public static string Install_it_restart_FBX {
            get {
                return ResourceManager.GetString("Install_it_restart_FBX", resourceCulture);
            }
        }
        
        public static string INSTALL_NOW_U {
            get {
                return ResourceManager.GetString("INSTALL_NOW_U", resourceCulture);
            }
        }
        
        public static string Jumping_to_lightspeed_d {
            get {
                return ResourceManager.GetString("Jumping_to_lightspeed_d", resourceCulture);
            }
        }
        
        public static string kbps {
            get {
                return ResourceManager.GetString("kbps", resourceCulture);
            }
        }
        
        public static string key {
            get {
                return ResourceManager.GetString("key", resourceCulture);
            }
        }
        
        public static string Kickstarting_hyperdrive_d {
            get {
                return ResourceManager.GetString("Kickstarting_hyperdrive_d", resourceCulture);
            }
        }
        
        public static string Left_channel {
            get {
                return ResourceManager.GetString("Left_channel", resourceCulture);
            }
        }
        
        public static string LEVEL_UP_U {
            get {
                return ResourceManager.GetString("LEVEL_UP_U", resourceCulture);
            }
        }
        
        public static string Limit_the_folder_size {
            get {
                return ResourceManager.GetString("Limit_the_folder_size", resourceCulture);
            }
        }
        
        public static string LimitDiskSpaceTitle {
            get {
                return ResourceManager.GetString("LimitDiskSpaceTitle", resourceCulture);
            }
        }
        
        public static string LimitTo {
            get {
                return ResourceManager.GetString("LimitTo", resourceCulture);
            }
        }
        
        public static string Loading_please_wait_d {
            get {
                return ResourceManager.GetString("Loading_please_wait_d", resourceCulture);
            }
        }
        
        public static string Loading_video_c {
            get {
                return ResourceManager.GetString("Loading_video_c", resourceCulture);
            }
        }
        
        public static string Log_level {
            get {
                return ResourceManager.GetString("Log_level", resourceCulture);
            }
        }
        
        public static string Login {
            get {
                return ResourceManager.GetString("Login", resourceCulture);
            }
        }
        
        public static string LOGIN_U {
            get {
                return ResourceManager.GetString("LOGIN_U", resourceCulture);
            }
        }
        
        public static string Low_latency_streaming_FTL {
            get {
                return ResourceManager.GetString("Low_latency_streaming_FTL", resourceCulture);
            }
        }
        
        public static string Lower_quality_lower_CPU_usage {
            get {
                return ResourceManager.GetString("Lower_quality_lower_CPU_usage", resourceCulture);
            }
        }
        
        public static string Manually_set_a_constant_bitrate {
            get {
                return ResourceManager.GetString("Manually_set_a_constant_bitrate", resourceCulture);
            }
        }
        
        public static string Markers_help_you_find {
            get {
                return ResourceManager.GetString("Markers_help_you_find", resourceCulture);
            }
        }
        
        public static string MARKERS_U {
            get {
                return ResourceManager.GetString("MARKERS_U", resourceCulture);
            }
        }
        
        public static string Maximum_recording_performance {
            get {
                return ResourceManager.GetString("Maximum_recording_performance", resourceCulture);
            }
        }
        
        public static string Mb_free_space_remains_on_the_drive {
            get {
                return ResourceManager.GetString("Mb_free_space_remains_on_the_drive", resourceCulture);
            }
        }
        
        public static string Merged_video {
            get {
                return ResourceManager.GetString("Merged_video", resourceCulture);
            }
        }
        
        public static string Mic_and_speakers_in_separate_tracks {
            get {
                return ResourceManager.GetString("Mic_and_speakers_in_separate_tracks", resourceCulture);
            }
        }
        
        public static string Microphone {
            get {
                return ResourceManager.GetString("Microphone", resourceCulture);
            }
        }
        
        public static string MINIMIZE_TO_TRAY_U {
            get {
                return ResourceManager.GetString("MINIMIZE_TO_TRAY_U", resourceCulture);
            }
        }
        
        public static string Minimizes_FBX_to_system_tray {
            get {
                return ResourceManager.GetString("Minimizes_FBX_to_system_tray", resourceCulture);
            }
        }
        
        public static string Misc {
            get {
                return ResourceManager.GetString("Misc", resourceCulture);
            }
        }
        
        public static string MISC_U {
            get {
                return ResourceManager.GetString("MISC_U", resourceCulture);
            }
        }
        
        public static string More_audio_options {
            get {
                return ResourceManager.GetString("More_audio_options", resourceCulture);
            }
        }
        
        public static string More_hotkeys {
            get {
                return ResourceManager.GetString("More_hotkeys", resourceCulture);
            }
        }
        
        public static string More_webcam_options {
            get {
                return ResourceManager.GetString("More_webcam_options", resourceCulture);
            }
        }
        
        public static string More_webcam_settings_d {
            get {
                return ResourceManager.GetString("More_webcam_settings_d", resourceCulture);
            }
        }
        
        public static string Move_the_file_to_trash {
            get {
                return ResourceManager.GetString("Move_the_file_to_trash", resourceCulture);
            }
        }
        
        public static string Move_the_recording_file_to_trash {
            get {
                return ResourceManager.GetString("Move_the_recording_file_to_trash", resourceCulture);
            }
        }
        
        public static string Move_to_recycle_bin {
            get {
                return ResourceManager.GetString("Move_to_recycle_bin", resourceCulture);
            }
        }
        
        public static string MP4_saved {
            get {
                return ResourceManager.GetString("MP4_saved", resourceCulture);
            }
        }
        
        public static string MSMF_Filter_c {
            get {
                return ResourceManager.GetString("MSMF_Filter_c", resourceCulture);
            }
        }
        
        public static string MSMF_Settings {
            get {
                return ResourceManager.GetString("MSMF_Settings", resourceCulture);
            }
        }
        
        public static string Mute_Microphone {
            get {
                return ResourceManager.GetString("Mute_Microphone", resourceCulture);
            }
        }
        
        public static string New_FBX_version_is_available {
            get {
                return ResourceManager.GetString("New_FBX_version_is_available", resourceCulture);
            }
        }
        
        public static string New_FBX_version_is_available_forceupdate_text {
            get {
                return ResourceManager.GetString("New_FBX_version_is_available_forceupdate_text", resourceCulture);
            }
        }
        
        public static string New_FBX_version_is_available_text {
            get {
                return ResourceManager.GetString("New_FBX_version_is_available_text", resourceCulture);
            }
        }
        
        public static string No_default_stream_found {
            get {
                return ResourceManager.GetString("No_default_stream_found", resourceCulture);
            }
        }
        
        public static string No_internet_connection {
            get {
                return ResourceManager.GetString("No_internet_connection", resourceCulture);
            }
        }
        
        public static string No_time_limits {
            get {
                return ResourceManager.GetString("No_time_limits", resourceCulture);
            }
        }
        
        public static string No_watermarks {
            get {
                return ResourceManager.GetString("No_watermarks", resourceCulture);
            }
        }
        
        public static string Noise_reduction {
            get {
                return ResourceManager.GetString("Noise_reduction", resourceCulture);
            }
        }
        
        public static string None_c {
            get {
                return ResourceManager.GetString("None_c", resourceCulture);
            }
        }
        
        public static string Normal {
            get {
                return ResourceManager.GetString("Normal", resourceCulture);
            }
        }
        
        public static string Not_enough_space_on_disk {
            get {
                return ResourceManager.GetString("Not_enough_space_on_disk", resourceCulture);
            }
        }
        
        public static string Not_logged_in {
            get {
                return ResourceManager.GetString("Not_logged_in", resourceCulture);
            }
        }
        
        public static string Not_now {
            get {
                return ResourceManager.GetString("Not_now", resourceCulture);
            }
        }
        
        public static string NvEnc_Device_c {
            get {
                return ResourceManager.GetString("NvEnc_Device_c", resourceCulture);
            }
        }
        
        public static string NvEnc_Settings {
            get {
                return ResourceManager.GetString("NvEnc_Settings", resourceCulture);
            }
        }
        
        public static string OK {
            get {
                return ResourceManager.GetString("OK", resourceCulture);
            }
        }
        
        public static string Ok_maybe_next_time {
            get {
                return ResourceManager.GetString("Ok_maybe_next_time", resourceCulture);
            }
        }
        
        public static string Opacity {
            get {
                return ResourceManager.GetString("Opacity", resourceCulture);
            }
        }
        
        public static string Open_file_location {
            get {
                return ResourceManager.GetString("Open_file_location", resourceCulture);
            }
        }
        
        public static string OPEN_IN_FOLDER_U {
            get {
                return ResourceManager.GetString("OPEN_IN_FOLDER_U", resourceCulture);
            }
        }
        
        public static string Open_Screenshot {
            get {
                return ResourceManager.GetString("Open_Screenshot", resourceCulture);
            }
        }
        
        public static string Opening_comms_channels_d {
            get {
                return ResourceManager.GetString("Opening_comms_channels_d", resourceCulture);
            }
        }
        
        public static string Opening_web_browser_waiting {
            get {
                return ResourceManager.GetString("Opening_web_browser_waiting", resourceCulture);
            }
        }
        
        public static string Optimize_webcam_for_performance {
            get {
                return ResourceManager.GetString("Optimize_webcam_for_performance", resourceCulture);
            }
        }
        
        public static string OPTIONS {
            get {
                return ResourceManager.GetString("OPTIONS", resourceCulture);
            }
        }
        
        public static string OR_PRESS_TO_STOP_U {
            get {
                return ResourceManager.GetString("OR_PRESS_TO_STOP_U", resourceCulture);
            }
        }
        
        public static string Original {
            get {
                return ResourceManager.GetString("Original", resourceCulture);
            }
        }
        
        public static string Original_recording_file {
            get {
                return ResourceManager.GetString("Original_recording_file", resourceCulture);
            }
        }
        
        public static string Overlay {
            get {
                return ResourceManager.GetString("Overlay", resourceCulture);
            }
        }
        
        public static string OVERLAY_HUD_U {
            get {
                return ResourceManager.GetString("OVERLAY_HUD_U", resourceCulture);
            }
        }
        
        public static string OverlayInsetLabel {
            get {
                return ResourceManager.GetString("OverlayInsetLabel", resourceCulture);
            }
        }
        
        public static string OverlayLabel {
            get {
                return ResourceManager.GetString("OverlayLabel", resourceCulture);
            }
        }
        
        public static string OverlayPx {
            get {
                return ResourceManager.GetString("OverlayPx", resourceCulture);
            }
        }
        
        public static string Panel_opacity {
            get {
                return ResourceManager.GetString("Panel_opacity", resourceCulture);
            }
        }
        
        public static string Pause_recording {
            get {
                return ResourceManager.GetString("Pause_recording", resourceCulture);
            }
        }
        
        public static string Pause_Resume_hotkey_c {
            get {
                return ResourceManager.GetString("Pause_Resume_hotkey_c", resourceCulture);
            }
        }
        
        public static string Payment_due {
            get {
                return ResourceManager.GetString("Payment_due", resourceCulture);
            }
        }

        public static string PC_sounds_Discord_chat {
            get {
                return ResourceManager.GetString("PC_sounds_Discord_chat", resourceCulture);
            }
        }
        
        public static string PC_speakers {
            get {
                return ResourceManager.GetString("PC_speakers", resourceCulture);
            }
        }
        
        public static string pixels_from {
            get {
                return ResourceManager.GetString("pixels_from", resourceCulture);
            }
        }
        
        public static string Play_Clip {
            get {
                return ResourceManager.GetString("Play_Clip", resourceCulture);
            }
        }
        
        public static string PLAY_U {
            get {
                return ResourceManager.GetString("PLAY_U", resourceCulture);
            }
        }
        
        public static string Play_you_recording {
            get {
                return ResourceManager.GetString("Play_you_recording", resourceCulture);
            }
        }
        
        public static string Play_you_recording2 {
            get {
                return ResourceManager.GetString("Play_you_recording2", resourceCulture);
            }
        }
        
        public static string Powering_up_reactors_d {
            get {
                return ResourceManager.GetString("Powering_up_reactors_d", resourceCulture);
            }
        }
        
        public static string Press_the_hotkey {
            get {
                return ResourceManager.GetString("Press_the_hotkey", resourceCulture);
            }
        }
        
        public static string Press_the_hotkey2 {
            get {
                return ResourceManager.GetString("Press_the_hotkey2", resourceCulture);
            }
        }
        
        public static string Preview_and_set_postition {
            get {
                return ResourceManager.GetString("Preview_and_set_postition", resourceCulture);
            }
        }
        
        public static string Preview_webcam {
            get {
                return ResourceManager.GetString("Preview_webcam", resourceCulture);
            }
        }
        
        public static string Privacy_status {
            get {
                return ResourceManager.GetString("Privacy_status", resourceCulture);
            }
        }
        
        public static string Private {
            get {
                return ResourceManager.GetString("Private", resourceCulture);
            }
        }
        
        public static string PRO_lifetime_account {
            get {
                return ResourceManager.GetString("PRO_lifetime_account", resourceCulture);
            }
        }
        
        public static string PRO_subscription {
            get {
                return ResourceManager.GetString("PRO_subscription", resourceCulture);
            }
        }
        
        public static string PROCEED_AS_GUEST_U {
            get {
                return ResourceManager.GetString("PROCEED_AS_GUEST_U", resourceCulture);
            }
        }
        
        public static string Processing_d {
            get {
                return ResourceManager.GetString("Processing_d", resourceCulture);
            }
        }
        
        public static string PROCESSING_THE_RECORDING_U {
            get {
                return ResourceManager.GetString("PROCESSING_THE_RECORDING_U", resourceCulture);
            }
        }
        
        public static string Promo_Code {
            get {
                return ResourceManager.GetString("Promo_Code", resourceCulture);
            }
        }
        
        public static string Psycho_visual_tuning {
            get {
                return ResourceManager.GetString("Psycho_visual_tuning", resourceCulture);
            }
        }
        
        public static string Public {
            get {
                return ResourceManager.GetString("Public", resourceCulture);
            }
        }
        
        public static string Quality {
            get {
                return ResourceManager.GetString("Quality", resourceCulture);
            }
        }
        
        public static string Quality_High {
            get {
                return ResourceManager.GetString("Quality_High", resourceCulture);
            }
        }
        
        public static string Quality_Low {
            get {
                return ResourceManager.GetString("Quality_Low", resourceCulture);
            }
        }
        
        public static string Quality_Max {
            get {
                return ResourceManager.GetString("Quality_Max", resourceCulture);
            }
        }
        
        public static string Quality_Mid {
            get {
                return ResourceManager.GetString("Quality_Mid", resourceCulture);
            }
        }
        
        public static string Quit_FBX {
            get {
                return ResourceManager.GetString("Quit_FBX", resourceCulture);
            }
        }
        
        public static string Radial_Menu {
            get {
                return ResourceManager.GetString("Radial_Menu", resourceCulture);
            }
        }
        
        public static string REC {
            get {
                return ResourceManager.GetString("REC", resourceCulture);
            }
        }
        
        public static string Record {
            get {
                return ResourceManager.GetString("Record", resourceCulture);
            }
        }
        
        public static string Record_a_non_gaming_application {
            get {
                return ResourceManager.GetString("Record_a_non_gaming_application", resourceCulture);
            }
        }
        
        public static string Record_at_16_9_aspect_ratio {
            get {
                return ResourceManager.GetString("Record_at_16_9_aspect_ratio", resourceCulture);
            }
        }
        
        public static string Record_hotkey_c {
            get {
                return ResourceManager.GetString("Record_hotkey_c", resourceCulture);
            }
        }
        
        public static string Record_microphone {
            get {
                return ResourceManager.GetString("Record_microphone", resourceCulture);
            }
        }
        
        public static string Record_mouse_cursor {
            get {
                return ResourceManager.GetString("Record_mouse_cursor", resourceCulture);
            }
        }
        
        public static string Record_webcam {
            get {
                return ResourceManager.GetString("Record_webcam", resourceCulture);
            }
        }
        
        public static string Recording {
            get {
                return ResourceManager.GetString("Recording", resourceCulture);
            }
        }
        
        public static string Recordings {
            get {
                return ResourceManager.GetString("Recordings", resourceCulture);
            }
        }
        
        public static string Recordings_Folder {
            get {
                return ResourceManager.GetString("Recordings_Folder", resourceCulture);
            }
        }
        
        public static string Recordings_folder_size_limited {
            get {
                return ResourceManager.GetString("Recordings_folder_size_limited", resourceCulture);
            }
        }
        
        public static string Recordings_folder_size_not_limited {
            get {
                return ResourceManager.GetString("Recordings_folder_size_not_limited", resourceCulture);
            }
        }
        
        public static string Recordings_open_file_location_tooltip {
            get {
                return ResourceManager.GetString("Recordings_open_file_location_tooltip", resourceCulture);
            }
        }
        
        public static string Recordings_play_recording_tooltip {
            get {
                return ResourceManager.GetString("Recordings_play_recording_tooltip", resourceCulture);
            }
        }
        
        public static string Recordings_remove_from_this_list_tooltip {
            get {
                return ResourceManager.GetString("Recordings_remove_from_this_list_tooltip", resourceCulture);
            }
        }
        
        public static string RECORDINGS_U {
            get {
                return ResourceManager.GetString("RECORDINGS_U", resourceCulture);
            }
        }
        
        public static string Reduces_stream_delay_to_the_audience {
            get {
                return ResourceManager.GetString("Reduces_stream_delay_to_the_audience", resourceCulture);
            }
        }
        
        public static string Remove_from_list {
            get {
                return ResourceManager.GetString("Remove_from_list", resourceCulture);
            }
        }
        
        public static string Remove_movie_from_this_list {
            get {
                return ResourceManager.GetString("Remove_movie_from_this_list", resourceCulture);
            }
        }
        
        public static string Remove_screenshot_from_this_list {
            get {
                return ResourceManager.GetString("Remove_screenshot_from_this_list", resourceCulture);
            }
        }
        
        public static string REMOVE_WATERMARKS_U {
            get {
                return ResourceManager.GetString("REMOVE_WATERMARKS_U", resourceCulture);
            }
        }
        
        public static string RENAME_U {
            get {
                return ResourceManager.GetString("RENAME_U", resourceCulture);
            }
        }
        
        public static string Renew_it_before {
            get {
                return ResourceManager.GetString("Renew_it_before", resourceCulture);
            }
        }
        
        public static string RENEW_PERMISSION_U {
            get {
                return ResourceManager.GetString("RENEW_PERMISSION_U", resourceCulture);
            }
        }
        
        public static string Renew_subscription {
            get {
                return ResourceManager.GetString("Renew_subscription", resourceCulture);
            }
        }
        
        public static string Replace_with {
            get {
                return ResourceManager.GetString("Replace_with", resourceCulture);
            }
        }
        
        public static string Reset_background_image {
            get {
                return ResourceManager.GetString("Reset_background_image", resourceCulture);
            }
        }
        
        public static string Resolution {
            get {
                return ResourceManager.GetString("Resolution", resourceCulture);
            }
        }
        
        public static string Right_channel {
            get {
                return ResourceManager.GetString("Right_channel", resourceCulture);
            }
        }
        
        public static string Rotate_180_degrees {
            get {
                return ResourceManager.GetString("Rotate_180_degrees", resourceCulture);
            }
        }
        
        public static string Run_with_restrictions {
            get {
                return ResourceManager.GetString("Run_with_restrictions", resourceCulture);
            }
        }
        
        public static string Save_As {
            get {
                return ResourceManager.GetString("Save_As", resourceCulture);
            }
        }
        
        public static string Save_clip {
            get {
                return ResourceManager.GetString("Save_clip", resourceCulture);
            }
        }
        
        public static string Save_edited_projects_to {
            get {
                return ResourceManager.GetString("Save_edited_projects_to", resourceCulture);
            }
        }
        
        public static string Save_exports_to {
            get {
                return ResourceManager.GetString("Save_exports_to", resourceCulture);
            }
        }
        
        public static string Save_recordings_to {
            get {
                return ResourceManager.GetString("Save_recordings_to", resourceCulture);
            }
        }
        
        public static string Save_screenshot {
            get {
                return ResourceManager.GetString("Save_screenshot", resourceCulture);
            }
        }
        
        public static string Save_screenshots_to {
            get {
                return ResourceManager.GetString("Save_screenshots_to", resourceCulture);
            }
        }
        
        public static string Save_the_previous {
            get {
                return ResourceManager.GetString("Save_the_previous", resourceCulture);
            }
        }
        
        public static string Save_the_previous2 {
            get {
                return ResourceManager.GetString("Save_the_previous2", resourceCulture);
            }
        }
        
        public static string Save_to_hard_disk {
            get {
                return ResourceManager.GetString("Save_to_hard_disk", resourceCulture);
            }
        }
        
        public static string SAVING_CLIPS_U {
            get {
                return ResourceManager.GetString("SAVING_CLIPS_U", resourceCulture);
            }
        }
        
        public static string Screenshot_description {
            get {
                return ResourceManager.GetString("Screenshot_description", resourceCulture);
            }
        }
        
        public static string Screenshot_description2 {
            get {
                return ResourceManager.GetString("Screenshot_description2", resourceCulture);
            }
        }
        
        public static string Screenshot_hotkey {
            get {
                return ResourceManager.GetString("Screenshot_hotkey", resourceCulture);
            }
        }
        
        public static string Screenshot_quality_high {
            get {
                return ResourceManager.GetString("Screenshot_quality_high", resourceCulture);
            }
        }
        
        public static string Screenshot_quality_max {
            get {
                return ResourceManager.GetString("Screenshot_quality_max", resourceCulture);
            }
        }
        
        public static string Screenshot_quality_mid {
            get {
                return ResourceManager.GetString("Screenshot_quality_mid", resourceCulture);
            }
        }
        
        public static string Screenshots {
            get {
                return ResourceManager.GetString("Screenshots", resourceCulture);
            }
        }
        
        public static string seconds {
            get {
                return ResourceManager.GetString("seconds", resourceCulture);
            }
        }
        
        public static string seconds_of_gameplay {
            get {
                return ResourceManager.GetString("seconds_of_gameplay", resourceCulture);
            }
        }
        
        public static string See_the_basics {
            get {
                return ResourceManager.GetString("See_the_basics", resourceCulture);
            }
        }
        
        public static string See_the_change_history {
            get {
                return ResourceManager.GetString("See_the_change_history", resourceCulture);
            }
        }
        
        public static string See_the_FAQ {
            get {
                return ResourceManager.GetString("See_the_FAQ", resourceCulture);
            }
        }
        
        public static string Select_a_new_background_d {
            get {
                return ResourceManager.GetString("Select_a_new_background_d", resourceCulture);
            }
        }
        
        public static string Select_a_recording {
            get {
                return ResourceManager.GetString("Select_a_recording", resourceCulture);
            }
        }
        
        public static string Select_color_to_make_transparent {
            get {
                return ResourceManager.GetString("Select_color_to_make_transparent", resourceCulture);
            }
        }
        
        public static string Select_Image_File {
            get {
                return ResourceManager.GetString("Select_Image_File", resourceCulture);
            }
        }
        
        public static string SELECT_U {
            get {
                return ResourceManager.GetString("SELECT_U", resourceCulture);
            }
        }
        
        public static string Send_a_problem_report {
            get {
                return ResourceManager.GetString("Send_a_problem_report", resourceCulture);
            }
        }
        
        public static string Sending_feedback {
            get {
                return ResourceManager.GetString("Sending_feedback", resourceCulture);
            }
        }
        
        public static string Separate_with_commas {
            get {
                return ResourceManager.GetString("Separate_with_commas", resourceCulture);
            }
        }
        
        public static string Server {
            get {
                return ResourceManager.GetString("Server", resourceCulture);
            }
        }
        
        public static string Set_a_time_delay_for_when {
            get {
                return ResourceManager.GetString("Set_a_time_delay_for_when", resourceCulture);
            }
        }
        
        public static string SET_RECORDING_REGION_U {
            get {
                return ResourceManager.GetString("SET_RECORDING_REGION_U", resourceCulture);
            }
        }
        
        public static string Settings {
            get {
                return ResourceManager.GetString("Settings", resourceCulture);
            }
        }
        
        public static string SETTINGS_U {
            get {
                return ResourceManager.GetString("SETTINGS_U", resourceCulture);
            }
        }
        
        public static string Share_Facebook_note {
            get {
                return ResourceManager.GetString("Share_Facebook_note", resourceCulture);
            }
        }
        
        public static string Show_advanced {
            get {
                return ResourceManager.GetString("Show_advanced", resourceCulture);
            }
        }
        
        public static string Show_FBX {
            get {
                return ResourceManager.GetString("Show_FBX", resourceCulture);
            }
        }
        
        public static string Show_HUD {
            get {
                return ResourceManager.GetString("Show_HUD", resourceCulture);
            }
        }
        
        public static string Show_webcam_before {
            get {
                return ResourceManager.GetString("Show_webcam_before", resourceCulture);
            }
        }
        
        public static string Show_webcam_while_recording {
            get {
                return ResourceManager.GetString("Show_webcam_while_recording", resourceCulture);
            }
        }
        
        public static string Size_frame_to_screen {
            get {
                return ResourceManager.GetString("Size_frame_to_screen", resourceCulture);
            }
        }
        
        public static string Slow_mo_interpolation {
            get {
                return ResourceManager.GetString("Slow_mo_interpolation", resourceCulture);
            }
        }
        
        public static string Snap_to_borders {
            get {
                return ResourceManager.GetString("Snap_to_borders", resourceCulture);
            }
        }
        
        public static string SOCIAL_U {
            get {
                return ResourceManager.GetString("SOCIAL_U", resourceCulture);
            }
        }
        
        public static string software {
            get {
                return ResourceManager.GetString("software", resourceCulture);
            }
        }
        
        public static string Something_else_went_wrong {
            get {
                return ResourceManager.GetString("Something_else_went_wrong", resourceCulture);
            }
        }
        
        public static string Something_we_could_do {
            get {
                return ResourceManager.GetString("Something_we_could_do", resourceCulture);
            }
        }
        
        public static string Sound {
            get {
                return ResourceManager.GetString("Sound", resourceCulture);
            }
        }
        
        public static string SOUND_U {
            get {
                return ResourceManager.GetString("SOUND_U", resourceCulture);
            }
        }
        
        public static string Sound_Webcam {
            get {
                return ResourceManager.GetString("Sound_Webcam", resourceCulture);
            }
        }
        
        public static string SOUND_WEBCAM_U {
            get {
                return ResourceManager.GetString("SOUND_WEBCAM_U", resourceCulture);
            }
        }
        
        public static string Source {
            get {
                return ResourceManager.GetString("Source", resourceCulture);
            }
        }
        
        public static string Start_FBX {
            get {
                return ResourceManager.GetString("Start_FBX", resourceCulture);
            }
        }
        
        public static string Start_Recording {
            get {
                return ResourceManager.GetString("Start_Recording", resourceCulture);
            }
        }
        
        public static string Start_stop_recording {
            get {
                return ResourceManager.GetString("Start_stop_recording", resourceCulture);
            }
        }
        
        public static string Start_stop_recording_webcam {
            get {
                return ResourceManager.GetString("Start_stop_recording_webcam", resourceCulture);
            }
        }
        
        public static string Start_the_game {
            get {
                return ResourceManager.GetString("Start_the_game", resourceCulture);
            }
        }
        
        public static string START_U {
            get {
                return ResourceManager.GetString("START_U", resourceCulture);
            }
        }
        
        public static string Stats {
            get {
                return ResourceManager.GetString("Stats", resourceCulture);
            }
        }
        
        public static string Stay_updated {
            get {
                return ResourceManager.GetString("Stay_updated", resourceCulture);
            }
        }
        
        public static string STOP_C {
            get {
                return ResourceManager.GetString("STOP_C", resourceCulture);
            }
        }
        
        public static string STOP_RECORDING_U {
            get {
                return ResourceManager.GetString("STOP_RECORDING_U", resourceCulture);
            }
        }
        
        public static string Stop_recording_when_only {
            get {
                return ResourceManager.GetString("Stop_recording_when_only", resourceCulture);
            }
        }
        
        public static string STOP_U {
            get {
                return ResourceManager.GetString("STOP_U", resourceCulture);
            }
        }
        
        public static string STOPPING_RECORDING_U {
            get {
                return ResourceManager.GetString("STOPPING_RECORDING_U", resourceCulture);
            }
        }
        
        public static string Stream_delay {
            get {
                return ResourceManager.GetString("Stream_delay", resourceCulture);
            }
        }
        
        public static string Stream_key {
            get {
                return ResourceManager.GetString("Stream_key", resourceCulture);
            }
        }
        
        public static string Stream_Settings {
            get {
                return ResourceManager.GetString("Stream_Settings", resourceCulture);
            }
        }
        
        public static string Stream_to_p {
            get {
                return ResourceManager.GetString("Stream_to_p", resourceCulture);
            }
        }
        
        public static string Streaming {
            get {
                return ResourceManager.GetString("Streaming", resourceCulture);
            }
        }
        
        public static string streaming_permission {
            get {
                return ResourceManager.GetString("streaming_permission", resourceCulture);
            }
        }
        
        public static string STREAMING_U {
            get {
                return ResourceManager.GetString("STREAMING_U", resourceCulture);
            }
        }
        
        public static string Submit {
            get {
                return ResourceManager.GetString("Submit", resourceCulture);
            }
        }
        
        public static string Support {
            get {
                return ResourceManager.GetString("Support", resourceCulture);
            }
        }
        
        public static string SUPPORT_U {
            get {
                return ResourceManager.GetString("SUPPORT_U", resourceCulture);
            }
        }
        
        public static string Switch_accounts {
            get {
                return ResourceManager.GetString("Switch_accounts", resourceCulture);
            }
        }
        
        public static string System_sounds {
            get {
                return ResourceManager.GetString("System_sounds", resourceCulture);
            }
        }
        
        public static string Tags {
            get {
                return ResourceManager.GetString("Tags", resourceCulture);
            }
        }
        
        public static string The_microphone_will_only_be_recorded_when_you_push {
            get {
                return ResourceManager.GetString("The_microphone_will_only_be_recorded_when_you_push", resourceCulture);
            }
        }
        
        public static string The_movie_has_been_edited {
            get {
                return ResourceManager.GetString("The_movie_has_been_edited", resourceCulture);
            }
        }
        
        public static string The_x264_encoder_can_only_be_used {
            get {
                return ResourceManager.GetString("The_x264_encoder_can_only_be_used", resourceCulture);
            }
        }
        
        public static string This_improves_image_quality_on_movement {
            get {
                return ResourceManager.GetString("This_improves_image_quality_on_movement", resourceCulture);
            }
        }
        
        public static string This_slows_down_editing {
            get {
                return ResourceManager.GetString("This_slows_down_editing", resourceCulture);
            }
        }
        
        public static string Title {
            get {
                return ResourceManager.GetString("Title", resourceCulture);
            }
        }
        
        public static string Title_field_can_not_be_empty {
            get {
                return ResourceManager.GetString("Title_field_can_not_be_empty", resourceCulture);
            }
        }
        
        public static string Title_Live_Stream {
            get {
                return ResourceManager.GetString("Title_Live_Stream", resourceCulture);
            }
        }
        
        public static string to_avoid_losing_Pro_features {
            get {
                return ResourceManager.GetString("to_avoid_losing_Pro_features", resourceCulture);
            }
        }
        
        public static string To_record_the_entire_screen_press {
            get {
                return ResourceManager.GetString("To_record_the_entire_screen_press", resourceCulture);
            }
        }
        
        public static string Tolerance {
            get {
                return ResourceManager.GetString("Tolerance", resourceCulture);
            }
        }
        
        public static string Turn_this_on_if_your_recordings_fail_to_load {
            get {
                return ResourceManager.GetString("Turn_this_on_if_your_recordings_fail_to_load", resourceCulture);
            }
        }
        
        public static string Unable_to_load_ASIO_device {
            get {
                return ResourceManager.GetString("Unable_to_load_ASIO_device", resourceCulture);
            }
        }
        
        public static string Undefined_game {
            get {
                return ResourceManager.GetString("Undefined_game", resourceCulture);
            }
        }
        
        public static string Unlisted {
            get {
                return ResourceManager.GetString("Unlisted", resourceCulture);
            }
        }
        
        public static string UPGRADE_U {
            get {
                return ResourceManager.GetString("UPGRADE_U", resourceCulture);
            }
        }
        
        public static string Upload {
            get {
                return ResourceManager.GetString("Upload", resourceCulture);
            }
        }
        
        public static string Upload_Complete {
            get {
                return ResourceManager.GetString("Upload_Complete", resourceCulture);
            }
        }
        
        public static string upload_permission {
            get {
                return ResourceManager.GetString("upload_permission", resourceCulture);
            }
        }
        
        public static string UPLOAD_U {
            get {
                return ResourceManager.GetString("UPLOAD_U", resourceCulture);
            }
        }
        
        public static string Uploading {
            get {
                return ResourceManager.GetString("Uploading", resourceCulture);
            }
        }
        
        public static string Use_chroma_key {
            get {
                return ResourceManager.GetString("Use_chroma_key", resourceCulture);
            }
        }
        
        public static string Use_if_Game_mode_fails {
            get {
                return ResourceManager.GetString("Use_if_Game_mode_fails", resourceCulture);
            }
        }
        
        public static string Use_Push_to_talk {
            get {
                return ResourceManager.GetString("Use_Push_to_talk", resourceCulture);
            }
        }
        
        public static string VariableFrameRate {
            get {
                return ResourceManager.GetString("VariableFrameRate", resourceCulture);
            }
        }
        
        public static string Verbose {
            get {
                return ResourceManager.GetString("Verbose", resourceCulture);
            }
        }
        
        public static string Version_num_c {
            get {
                return ResourceManager.GetString("Version_num_c", resourceCulture);
            }
        }
        
        public static string Video {
            get {
                return ResourceManager.GetString("Video", resourceCulture);
            }
        }
        
        public static string Video_file_including_edits {
            get {
                return ResourceManager.GetString("Video_file_including_edits", resourceCulture);
            }
        }
        
        public static string VIDEO_U {
            get {
                return ResourceManager.GetString("VIDEO_U", resourceCulture);
            }
        }
        
        public static string Video_upload_progress {
            get {
                return ResourceManager.GetString("Video_upload_progress", resourceCulture);
            }
        }
        
        public static string Video_upload_progress_right {
            get {
                return ResourceManager.GetString("Video_upload_progress_right", resourceCulture);
            }
        }
        
        public static string View_in_Folder {
            get {
                return ResourceManager.GetString("View_in_Folder", resourceCulture);
            }
        }
        
        public static string View_My_Account {
            get {
                return ResourceManager.GetString("View_My_Account", resourceCulture);
            }
        }
        
        public static string View_Recordings {
            get {
                return ResourceManager.GetString("View_Recordings", resourceCulture);
            }
        }
        
        public static string Want_to_report {
            get {
                return ResourceManager.GetString("Want_to_report", resourceCulture);
            }
        }
        
        public static string WANT_TO_REPORT_U {
            get {
                return ResourceManager.GetString("WANT_TO_REPORT_U", resourceCulture);
            }
        }
        
        public static string Want_to_stream_to_Facebook {
            get {
                return ResourceManager.GetString("Want_to_stream_to_Facebook", resourceCulture);
            }
        }
        
        public static string Warning_Low_free_memory {
            get {
                return ResourceManager.GetString("Warning_Low_free_memory", resourceCulture);
            }
        }
        
        public static string Was_something_confusing {
            get {
                return ResourceManager.GetString("Was_something_confusing", resourceCulture);
            }
        }

        public static string WEB_GAMES_U {
            get {
                return ResourceManager.GetString("WEB_GAMES_U", resourceCulture);
            }
        }
        
        public static string Webcam {
            get {
                return ResourceManager.GetString("Webcam", resourceCulture);
            }
        }
        
        public static string Webcam_quality {
            get {
                return ResourceManager.GetString("Webcam_quality", resourceCulture);
            }
        }
        
        public static string WEBCAM_U {
            get {
                return ResourceManager.GetString("WEBCAM_U", resourceCulture);
            }
        }
        
        public static string What_was_the_game {
            get {
                return ResourceManager.GetString("What_was_the_game", resourceCulture);
            }
        }
        
        public static string Wide_aspect_ratio {
            get {
                return ResourceManager.GetString("Wide_aspect_ratio", resourceCulture);
            }
        }
        
        public static string x264_best_CPU_and_quality {
            get {
                return ResourceManager.GetString("x264_best_CPU_and_quality", resourceCulture);
            }
        }
        
        public static string You_are_running_FBX_under_guest_account {
            get {
                return ResourceManager.GetString("You_are_running_FBX_under_guest_account", resourceCulture);
            }
        }
        
        public static string You_are_running_on_guest_account {
            get {
                return ResourceManager.GetString("You_are_running_on_guest_account", resourceCulture);
            }
        }
        
        public static string You_cant_record_the_recorder_window {
            get {
                return ResourceManager.GetString("You_cant_record_the_recorder_window", resourceCulture);
            }
        }
        
        public static string You_have_a {
            get {
                return ResourceManager.GetString("You_have_a", resourceCulture);
            }
        }
        
        public static string You_have_a_FREE_account {
            get {
                return ResourceManager.GetString("You_have_a_FREE_account", resourceCulture);
            }
        }
        
        public static string You_have_an_Early_Adopter_FREE_account {
            get {
                return ResourceManager.GetString("You_have_an_Early_Adopter_FREE_account", resourceCulture);
            }
        }
        
        public static string Your_account_has_already_been_upgraded {
            get {
                return ResourceManager.GetString("Your_account_has_already_been_upgraded", resourceCulture);
            }
        }
        
        public static string Your_annual_subscription_renews {
            get {
                return ResourceManager.GetString("Your_annual_subscription_renews", resourceCulture);
            }
        }
        
        public static string Your_FBX_installation_is_incomplete {
            get {
                return ResourceManager.GetString("Your_FBX_installation_is_incomplete", resourceCulture);
            }
        }
        
        public static string Your_FBX_upgrade_is_incomplete {
            get {
                return ResourceManager.GetString("Your_FBX_upgrade_is_incomplete", resourceCulture);
            }
        }
        
        public static string Your_movie_description {
            get {
                return ResourceManager.GetString("Your_movie_description", resourceCulture);
            }
        }
        
        public static string Your_movie_title {
            get {
                return ResourceManager.GetString("Your_movie_title", resourceCulture);
            }
        }
        
        public static string Your_movie_URL {
            get {
                return ResourceManager.GetString("Your_movie_URL", resourceCulture);
            }
        }
        
        public static string Your_PC_does_not_have_x264 {
            get {
                return ResourceManager.GetString("Your_PC_does_not_have_x264", resourceCulture);
            }
        }
        
        public static string Youve_already_upgraded {
            get {
                return ResourceManager.GetString("Youve_already_upgraded", resourceCulture);
            }
        }
        
        public static string Youve_used_the_Pro_account {
            get {
                return ResourceManager.GetString("Youve_used_the_Pro_account", resourceCulture);
            }
        }
    }
}
