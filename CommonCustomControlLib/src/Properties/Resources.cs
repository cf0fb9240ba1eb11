/*
 * Supplies each named image as a newly drawn bitmap through one drawing routine. Every property is
 * a getter that calls Placeholder with a fixed width and height, so nothing is loaded or cached
 * and the class holds no state. The sizes fall into six families: 64 by 16 icons, 80 by 24
 * buttons, 12 by 24 edge and centre pieces, 92 by 11 spin strips, 48 by 12 scroll pieces, and 64
 * by 29 window backgrounds.
 */
using System.Drawing;

namespace CommonCustomControlLib.Properties
{
    /// <summary>
    /// The images of the controls. The artwork is not part of the project, so each name gives a
    /// blank placeholder of the usual skin shape: a strip of four frames side by side (normal,
    /// hover, pressed, disabled), each a flat grey with a darker edge. Every read makes a new
    /// bitmap, as a resource manager does, so a control may dispose what it was given.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// Cuts nWidth into four frames of nWidth / 4 and paints each one the full height. For 64
        /// by 16 that gives 16 by 16 frames at x 0, 16, 32 and 48, the same cut
        /// CustomButton.OnPaint takes with strip.Width / 4 and w * nState.
        /// </summary>
        private static Bitmap Placeholder(int nWidth, int nHeight)
        {
            Bitmap image = new Bitmap(nWidth, nHeight);
            // This is integer division: every width used here divides by four, but any other width
            // would leave its last width % 4 columns transparent.
            int nFrame = nWidth / 4;
            using (Graphics g = Graphics.FromImage(image))
            {
                for (int i = 0; i < 4; i++)
                {
                    // The grey falls by 16 per frame, giving 236, 220, 204 and 188 for frames 0 to
                    // 3, so the normal frame is lightest and the disabled one darkest.
                    using (SolidBrush br = new SolidBrush(Color.FromArgb(236 - i * 16, 236 - i * 16, 236 - i * 16)))
                        g.FillRectangle(br, i * nFrame, 0, nFrame, nHeight);
                    // Subtracting one keeps the one-pixel outline inside its frame: in a 16-wide
                    // cut, the frame at x 16 is outlined on columns 16 and 31 and never on 32.
                    // Pens.Gray is a shared system pen and is not disposed.
                    g.DrawRectangle(Pens.Gray, i * nFrame, 0, nFrame - 1, nHeight - 1);
                }
            }
            // The Graphics is already disposed at this point; the bitmap itself belongs to the
            // caller.
            return image;
        }

        /// <summary>
        /// Every property calls Placeholder on each read, so two reads of one name are different
        /// objects and never equal by reference. Code that reads one in each paint draws a new
        /// bitmap each time.
        /// </summary>
        internal static Bitmap Console_gMap_tree_area => Placeholder(64, 16);
        internal static Bitmap Console_gMap_tree_bdFloor => Placeholder(64, 16);
        internal static Bitmap Console_gMap_tree_building => Placeholder(64, 16);
        internal static Bitmap Console_gMap_tree_icon => Placeholder(64, 16);
        internal static Bitmap Console_gMap_tree_layer => Placeholder(64, 16);
        internal static Bitmap Console_gMap_tree_line => Placeholder(64, 16);
        internal static Bitmap Console_gMap_tree_route => Placeholder(64, 16);
        internal static Bitmap Console_gMap_tree_spot => Placeholder(64, 16);
        /// <summary>
        /// Pixels depend only on the size, so every 64 by 16 entry draws the same strip, whether it
        /// is a door, an intercom or a tree icon. Only the names tell these entries apart.
        /// </summary>
        internal static Bitmap Door_Open_on => Placeholder(64, 16);
        internal static Bitmap Door_close => Placeholder(64, 16);
        internal static Bitmap Door_close_Disable => Placeholder(64, 16);
        internal static Bitmap Door_close_Disconnect => Placeholder(64, 16);
        internal static Bitmap HIGH_AVAILABILITY => Placeholder(64, 16);
        internal static Bitmap Intercom_7218 => Placeholder(64, 16);
        internal static Bitmap Intercom_busy => Placeholder(64, 16);
        internal static Bitmap Intercom_connect => Placeholder(64, 16);
        internal static Bitmap Intercom_disable => Placeholder(64, 16);
        internal static Bitmap Intercom_disconnect => Placeholder(64, 16);
        internal static Bitmap Intercom_normal => Placeholder(64, 16);
        /// <summary>
        /// Each 64 by 16 strip leaves 16 by 16 per state, so a control showing one frame reads
        /// columns 16 * state through 16 * state + 15.
        /// </summary>
        internal static Bitmap Intrusion_Detect_Connect_7218 => Placeholder(64, 16);
        internal static Bitmap Intrusion_Detect_connect => Placeholder(64, 16);
        internal static Bitmap Intrusion_Detect_disable => Placeholder(64, 16);
        internal static Bitmap Intrusion_Detect_disconnect => Placeholder(64, 16);
        internal static Bitmap Live_tree_icon_LayoutGroup => Placeholder(64, 16);
        internal static Bitmap System_camera => Placeholder(64, 16);
        internal static Bitmap acs_control_connect => Placeholder(64, 16);
        internal static Bitmap acs_control_connect_7218 => Placeholder(64, 16);
        internal static Bitmap acs_control_disable => Placeholder(64, 16);
        internal static Bitmap acs_control_disconnect => Placeholder(64, 16);
        /// <summary>
        /// A caller that draws a whole strip shows all four frames side by side; showing a single
        /// state takes a cut by Width / 4, as CustomButton does.
        /// </summary>
        internal static Bitmap bottomframe_icon_alram => Placeholder(64, 16);
        internal static Bitmap bottomframe_icon_audiodetection => Placeholder(64, 16);
        internal static Bitmap bottomframe_icon_backup => Placeholder(64, 16);
        internal static Bitmap bottomframe_icon_defocused => Placeholder(64, 16);
        internal static Bitmap bottomframe_icon_device => Placeholder(64, 16);
        internal static Bitmap bottomframe_icon_iv => Placeholder(64, 16);
        internal static Bitmap bottomframe_icon_manual => Placeholder(64, 16);
        internal static Bitmap bottomframe_icon_motion => Placeholder(64, 16);
        internal static Bitmap bottomframe_icon_passing => Placeholder(64, 16);
        internal static Bitmap bottomframe_icon_scene_change => Placeholder(64, 16);
        internal static Bitmap bottomframe_icon_schedule => Placeholder(64, 16);
        internal static Bitmap bottomframe_icon_sdcard => Placeholder(64, 16);
        internal static Bitmap bottomframe_icon_ssm => Placeholder(64, 16);
        internal static Bitmap bottomframe_icon_ssmsystem => Placeholder(64, 16);
        internal static Bitmap bottomframe_icon_system => Placeholder(64, 16);
        internal static Bitmap bottomframe_icon_videoloss => Placeholder(64, 16);
        /// <summary>
        /// 80 by 24 splits into four 20 by 24 frames. A CustomButton holding this strip draws the
        /// chosen frame across its whole client area through CustomControlLib.DrawImage.
        /// </summary>
        internal static Bitmap bottomframe_search_dropdown => Placeholder(80, 24);
        /// <summary>
        /// The 12 by 24 pieces give frames only 3 pixels wide: the outline takes columns 0 and 2 of
        /// each frame, leaving one grey column between them.
        /// </summary>
        internal static Bitmap bottomframe_search_input_center => Placeholder(12, 24);
        internal static Bitmap bottomframe_search_input_left => Placeholder(12, 24);
        internal static Bitmap bottomframe_search_input_right => Placeholder(12, 24);
        /// <summary>
        /// 92 by 11 splits into 23 by 11 frames, the size CustomDateTimePicker gives each of its
        /// two spin buttons.
        /// </summary>
        internal static Bitmap bottomframe_search_spin_down => Placeholder(92, 11);
        /// <summary>
        /// The up strip is the same size, so its pixels match the down strip's exactly.
        /// </summary>
        internal static Bitmap bottomframe_search_spin_up => Placeholder(92, 11);
        internal static Bitmap bottomframe_timesearch_arrow_left => Placeholder(64, 16);
        internal static Bitmap bottomframe_timesearch_arrow_right => Placeholder(64, 16);
        /// <summary>
        /// Selected and unselected check images share one size and so the same pixels; they differ
        /// only as separate bitmaps.
        /// </summary>
        internal static Bitmap check_select => Placeholder(64, 16);
        internal static Bitmap check_unselect => Placeholder(64, 16);
        /// <summary>
        /// The event-action tree entries are all 64 by 16, so they match the strips above pixel for
        /// pixel.
        /// </summary>
        internal static Bitmap event_action_tree_IR_sensor_console => Placeholder(64, 16);
        internal static Bitmap event_action_tree_IR_sensor_disable_console => Placeholder(64, 16);
        internal static Bitmap event_action_tree_IR_sensor_disconnect_console => Placeholder(64, 16);
        internal static Bitmap event_action_tree_alarm_lightstick_console => Placeholder(64, 16);
        internal static Bitmap event_action_tree_alarm_sound_console => Placeholder(64, 16);
        internal static Bitmap event_action_tree_alarm_sound_disable_console => Placeholder(64, 16);
        internal static Bitmap event_action_tree_alarm_sound_disconnect_console => Placeholder(64, 16);
        internal static Bitmap event_action_tree_alarm_sound_on_console => Placeholder(64, 16);
        internal static Bitmap event_action_tree_alram_lightstock_disable_console => Placeholder(64, 16);
        internal static Bitmap event_action_tree_alram_lightstock_disconnect_console => Placeholder(64, 16);
        internal static Bitmap event_action_tree_alram_lightstock_on_console => Placeholder(64, 16);
        internal static Bitmap event_action_tree_camera_box_disable_console => Placeholder(64, 16);
        internal static Bitmap event_action_tree_camera_box_disconnect_console => Placeholder(64, 16);
        internal static Bitmap event_action_tree_camera_box_recording_console => Placeholder(64, 16);
        internal static Bitmap event_action_tree_camera_dome_disable_console => Placeholder(64, 16);
        internal static Bitmap event_action_tree_camera_dome_disconnect_console => Placeholder(64, 16);
        internal static Bitmap event_action_tree_camera_dome_nosearxh_console => Placeholder(64, 16);
        internal static Bitmap event_action_tree_camera_dome_recording_console => Placeholder(64, 16);
        internal static Bitmap event_action_tree_camera_fisheye_console => Placeholder(64, 16);
        internal static Bitmap event_action_tree_camera_fisheye_diconnect_console => Placeholder(64, 16);
        internal static Bitmap event_action_tree_camera_fisheye_disable_console => Placeholder(64, 16);
        internal static Bitmap event_action_tree_camera_fisheye_nosearch_console => Placeholder(64, 16);
        internal static Bitmap event_action_tree_camera_fisheye_recording_console => Placeholder(64, 16);
        internal static Bitmap event_action_tree_camera_housing_disable_console => Placeholder(64, 16);
        internal static Bitmap event_action_tree_camera_housing_disconnect_console => Placeholder(64, 16);
        internal static Bitmap event_action_tree_camera_housing_nosearch_console => Placeholder(64, 16);
        internal static Bitmap event_action_tree_camera_housing_recording_console => Placeholder(64, 16);
        internal static Bitmap event_action_tree_icon_box => Placeholder(64, 16);
        internal static Bitmap event_action_tree_icon_box_ptz => Placeholder(64, 16);
        internal static Bitmap event_action_tree_icon_box_ptz_rec => Placeholder(64, 16);
        internal static Bitmap event_action_tree_icon_dome => Placeholder(64, 16);
        internal static Bitmap event_action_tree_icon_dome_ptz => Placeholder(64, 16);
        internal static Bitmap event_action_tree_icon_dome_ptz_rec => Placeholder(64, 16);
        internal static Bitmap event_action_tree_icon_housing => Placeholder(64, 16);
        internal static Bitmap event_action_tree_icon_housing_ptz => Placeholder(64, 16);
        internal static Bitmap event_action_tree_icon_housing_ptz_rec => Placeholder(64, 16);
        internal static Bitmap event_leftframe_icon_appear_diappear => Placeholder(64, 16);
        internal static Bitmap event_leftframe_icon_exiting => Placeholder(64, 16);
        internal static Bitmap event_leftframe_icon_facedetect => Placeholder(64, 16);
        internal static Bitmap event_leftframe_icon_tracking => Placeholder(64, 16);
        internal static Bitmap event_leftframe_icon_tsmsystem => Placeholder(64, 16);
        /// <summary>
        /// The left, centre and right message pieces are 12 by 24, like every other 12 by 24 piece
        /// in this class, so they all draw alike.
        /// </summary>
        internal static Bitmap event_message_center => Placeholder(12, 24);
        internal static Bitmap event_message_left => Placeholder(12, 24);
        internal static Bitmap event_message_right => Placeholder(12, 24);
        internal static Bitmap eventpanel_pos_normal_icon => Placeholder(64, 16);
        internal static Bitmap general_header_tab_live_icon => Placeholder(64, 16);
        /// <summary>
        /// The live tab button is 80 by 24 like the search dropdown, so its 20 by 24 frames match
        /// that strip's frames.
        /// </summary>
        internal static Bitmap header_livetab_btn_normal => Placeholder(80, 24);
        internal static Bitmap header_livetab_delete_btn => Placeholder(64, 16);
        /// <summary>
        /// These three live tab pieces are 12 by 24, not the 64 by 16 of the delete button above
        /// them.
        /// </summary>
        internal static Bitmap header_livetab_normal_center => Placeholder(12, 24);
        internal static Bitmap header_livetab_normal_left => Placeholder(12, 24);
        internal static Bitmap header_livetab_normal_right => Placeholder(12, 24);
        /// <summary>
        /// The left-frame icons from here down to the tree arrows are 64 by 16, and the _err
        /// entries draw the same strip as their plain names.
        /// </summary>
        internal static Bitmap leftframe_icon_alarm_aux_onoff => Placeholder(64, 16);
        internal static Bitmap leftframe_icon_alarmbeep_onoff => Placeholder(64, 16);
        internal static Bitmap leftframe_icon_alarmout => Placeholder(64, 16);
        internal static Bitmap leftframe_icon_alarmout2 => Placeholder(64, 16);
        internal static Bitmap leftframe_icon_camera => Placeholder(64, 16);
        internal static Bitmap leftframe_icon_dvr => Placeholder(64, 16);
        internal static Bitmap leftframe_icon_group => Placeholder(64, 16);
        internal static Bitmap leftframe_icon_net => Placeholder(64, 16);
        internal static Bitmap leftframe_icon_net_err => Placeholder(64, 16);
        internal static Bitmap leftframe_icon_noSearch => Placeholder(64, 16);
        internal static Bitmap leftframe_icon_ofs => Placeholder(64, 16);
        internal static Bitmap leftframe_icon_ofs_err => Placeholder(64, 16);
        internal static Bitmap leftframe_icon_optzone => Placeholder(64, 16);
        internal static Bitmap leftframe_icon_pc => Placeholder(64, 16);
        internal static Bitmap leftframe_icon_pc_err => Placeholder(64, 16);
        internal static Bitmap leftframe_icon_pow => Placeholder(64, 16);
        internal static Bitmap leftframe_icon_pow_err => Placeholder(64, 16);
        internal static Bitmap leftframe_icon_ptz => Placeholder(64, 16);
        internal static Bitmap leftframe_icon_rec_camera => Placeholder(64, 16);
        internal static Bitmap leftframe_icon_rec_ptz => Placeholder(64, 16);
        /// <summary>
        /// The open and close arrows draw identical strips, so these bitmaps alone cannot show
        /// which one is in use.
        /// </summary>
        internal static Bitmap leftframe_tree_arrow_close => Placeholder(64, 16);
        internal static Bitmap leftframe_tree_arrow_open => Placeholder(64, 16);
        internal static Bitmap leftframe_tree_icon_audiodetection => Placeholder(64, 16);
        internal static Bitmap live_tree_icon_alarm_aux => Placeholder(64, 16);
        internal static Bitmap live_tree_icon_alarm_beep => Placeholder(64, 16);
        internal static Bitmap live_tree_icon_sensor => Placeholder(64, 16);
        internal static Bitmap live_tree_icon_sensor_disable => Placeholder(64, 16);
        internal static Bitmap live_tree_icon_sensor_disconnect => Placeholder(64, 16);
        internal static Bitmap popup_check_select => Placeholder(64, 16);
        internal static Bitmap popup_check_unselect => Placeholder(64, 16);
        internal static Bitmap popup_close_btn => Placeholder(64, 16);
        /// <summary>
        /// The popup dropdown button is a third 80 by 24 entry, after bottomframe_search_dropdown
        /// and header_livetab_btn_normal.
        /// </summary>
        internal static Bitmap popup_input_dropdown_btn => Placeholder(80, 24);
        /// <summary>
        /// The popup input box pieces are 12 by 24, so each frame is a 3-pixel column.
        /// </summary>
        internal static Bitmap popup_inputbox_center => Placeholder(12, 24);
        internal static Bitmap popup_inputbox_left => Placeholder(12, 24);
        internal static Bitmap popup_inputbox_right => Placeholder(12, 24);
        /// <summary>
        /// 48 by 12 gives four 12 by 12 frames, each outlined on rows 0 and 11 and on columns 12 *
        /// i and 12 * i + 11.
        /// </summary>
        internal static Bitmap popup_scroll_area_bg => Placeholder(48, 12);
        internal static Bitmap popup_scroll_control_bg => Placeholder(48, 12);
        internal static Bitmap popup_scroll_control_bottom => Placeholder(48, 12);
        internal static Bitmap popup_scroll_control_dot => Placeholder(48, 12);
        internal static Bitmap popup_scroll_control_top => Placeholder(48, 12);
        internal static Bitmap posframe_pos_normal_icon => Placeholder(64, 16);
        /// <summary>
        /// The plain scroll set repeats the five names and the 48 by 12 size of the popup scroll
        /// set, so both sets draw identical pixels.
        /// </summary>
        internal static Bitmap scroll_area_bg => Placeholder(48, 12);
        internal static Bitmap scroll_control_bg => Placeholder(48, 12);
        internal static Bitmap scroll_control_bottom => Placeholder(48, 12);
        internal static Bitmap scroll_control_dot => Placeholder(48, 12);
        internal static Bitmap scroll_control_top => Placeholder(48, 12);
        /// <summary>
        /// The play-control images are 64 by 16 like the icons; the _png suffix on one name changes
        /// nothing in how it is drawn.
        /// </summary>
        internal static Bitmap searchviewer_bottomframe_playcontrol_arrow_reloading => Placeholder(64, 16);
        internal static Bitmap searchviewer_bottomframe_playcontrol_minus => Placeholder(64, 16);
        internal static Bitmap searchviewer_bottomframe_playcontrol_nextarrow_png => Placeholder(64, 16);
        internal static Bitmap searchviewer_bottomframe_playcontrol_plus => Placeholder(64, 16);
        internal static Bitmap searchviewer_bottomframe_playcontrol_previousarrow => Placeholder(64, 16);
        /// <summary>
        /// The setup device input pieces are the last 12 by 24 entries; with them the class has
        /// fifteen such pieces.
        /// </summary>
        internal static Bitmap setup_device_input_center => Placeholder(12, 24);
        internal static Bitmap setup_device_input_left => Placeholder(12, 24);
        internal static Bitmap setup_device_input_right => Placeholder(12, 24);
        internal static Bitmap setup_icon_eventaction_check => Placeholder(64, 16);
        internal static Bitmap setup_icon_eventaction_uncheck => Placeholder(64, 16);
        /// <summary>
        /// Radio and selected radio share a size, like the check pairs, so they draw the same
        /// strip.
        /// </summary>
        internal static Bitmap setup_radio => Placeholder(64, 16);
        internal static Bitmap setup_radio_select => Placeholder(64, 16);
        /// <summary>
        /// The setup tree icons run down to setup_tree_icon_vam_ch, and all of them are 64 by 16.
        /// </summary>
        internal static Bitmap setup_tree_icon_admin => Placeholder(64, 16);
        internal static Bitmap setup_tree_icon_alarm_disable => Placeholder(64, 16);
        internal static Bitmap setup_tree_icon_alarm_disconnect => Placeholder(64, 16);
        internal static Bitmap setup_tree_icon_cam_disable => Placeholder(64, 16);
        internal static Bitmap setup_tree_icon_cam_disconnect => Placeholder(64, 16);
        internal static Bitmap setup_tree_icon_camerasearch_noright => Placeholder(64, 16);
        internal static Bitmap setup_tree_icon_device_noright => Placeholder(64, 16);
        internal static Bitmap setup_tree_icon_dvr_disable => Placeholder(64, 16);
        internal static Bitmap setup_tree_icon_dvr_disconnect => Placeholder(64, 16);
        internal static Bitmap setup_tree_icon_entering => Placeholder(64, 16);
        internal static Bitmap setup_tree_icon_group => Placeholder(64, 16);
        internal static Bitmap setup_tree_icon_iv => Placeholder(64, 16);
        internal static Bitmap setup_tree_icon_layout => Placeholder(64, 16);
        internal static Bitmap setup_tree_icon_map => Placeholder(64, 16);
        internal static Bitmap setup_tree_icon_mediagateway => Placeholder(64, 16);
        internal static Bitmap setup_tree_icon_preset => Placeholder(64, 16);
        internal static Bitmap setup_tree_icon_sensor => Placeholder(64, 16);
        internal static Bitmap setup_tree_icon_site => Placeholder(64, 16);
        internal static Bitmap setup_tree_icon_user => Placeholder(64, 16);
        internal static Bitmap setup_tree_icon_vam => Placeholder(64, 16);
        internal static Bitmap setup_tree_icon_vam_ch => Placeholder(64, 16);
        internal static Bitmap system_tree_icon => Placeholder(64, 16);
        /// <summary>
        /// 64 by 29 gives four 16 by 29 frames; each grey fills all 29 rows, and its outline sits
        /// on rows 0 and 28.
        /// </summary>
        internal static Bitmap top_window_bg_active => Placeholder(64, 29);
        /// <summary>
        /// The three audio broadcast images are 64 by 16 strips, like the tree icons.
        /// </summary>
        internal static Bitmap tree_audiobroadcast_camera => Placeholder(64, 16);
        internal static Bitmap tree_audiobroadcast_camera_on => Placeholder(64, 16);
        internal static Bitmap tree_audiobroadcast_group => Placeholder(64, 16);
        /// <summary>
        /// This is the other 64 by 29 entry, so it draws the same strip as top_window_bg_active.
        /// </summary>
        internal static Bitmap window_title_cm => Placeholder(64, 29);
    }
}
