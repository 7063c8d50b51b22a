/*
 * Fills a scene's UI labels and message strings with translations from a JSON language table
 * stored in PlayerPrefs under "langData". Start runs one setLang_ method per scene group. Each
 * method looks up keys through getText and writes the result into whichever Text references or
 * dropdown options are assigned, skipping null ones, so one component can sit in any scene with
 * only that scene's fields wired. The parsed table is cached in lang_data after the first lookup
 * and shared by every method until cleanData clears it, after which the next lookup re-reads
 * PlayerPrefs. Public string fields receive translated messages and stay available to other
 * components after Start.
 */
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SimpleJSON;
using System;
using UnityEngine;
/// <summary>
/// Every Text and Dropdown field is public so the Inspector can assign it; a field left unassigned
/// stays null and is skipped by the setters.
/// </summary>
[Serializable]
public class language : MonoBehaviour
{

 /// <summary>
 /// Cached parse of the PlayerPrefs language table, read through its "app_language" object; null
 /// until the first getText call and again after cleanData.
 /// </summary>
 JSONNode  lang_data ;

/// <summary>
/// Header attributes only group fields in the Inspector; the setLang_ method that fills each group
/// is named after the group.
/// </summary>
[Header("all_scene")]
public UnityEngine.UI.Text txt_titleMilage ;

public UnityEngine.UI.Text blocker_connectionError ;

[Header("aderir_disciplina")]
public UnityEngine.UI.Text lbl_SubmitSubject ;

public UnityEngine.UI.Text lbl_JoinSubject ;

public UnityEngine.UI.Text lbl_DropdownSubject ;

public UnityEngine.UI.Text lbl_SubmitGroup ;

public UnityEngine.UI.Text lbl_JoinGroup ;

public UnityEngine.UI.Text lbl_InputfieldGroup ;

public UnityEngine.UI.Text lbl_InputPlaceHolderGroup ;

[Header("chat")]
public UnityEngine.UI.Text txt_btn_sendChat ;

public UnityEngine.UI.Text txt_inputField_message ;

public UnityEngine.UI.Text txt_btn_oldMsg ;

/// <summary>
/// Must hold at least two options when assigned, because setLang_chat writes options 0 and 1 by
/// index.
/// </summary>
public UnityEngine.UI.Dropdown dropdownChat ;

[Header("scene_login")]
public UnityEngine.UI.Text txt_inputField_email ;

public UnityEngine.UI.Text txt_inputField_password ;

public UnityEngine.UI.Text txt_btn_login ;

public UnityEngine.UI.Text txt_btn_registar ;

public UnityEngine.UI.Text txt_inputField_validateCode ;

public UnityEngine.UI.Text txt_btn_forgotValidateCode ;

public UnityEngine.UI.Text txt_btn_validateAccount ;

public UnityEngine.UI.Text txt_recoverPassword_title ;

public UnityEngine.UI.Text txt_btn_sendMail ;

public UnityEngine.UI.Text txt_btn_cancel ;

public UnityEngine.UI.Text txt_btn_recoverPassword ;

public UnityEngine.UI.Text txt_btn_gpsRetry ;

public UnityEngine.UI.Text txt_btn_gpsClose ;

public UnityEngine.UI.Text txt_gpsValidationMsg ;

/// <summary>
/// These login message strings are not shown by this class; setLang_login overwrites them with
/// translations and keeps their Inspector values as the fallback.
/// </summary>
public string warning_emptyfields ;

public string warning_emailEmptyfield ;

public string warning_login ;

public string warning_accountNotExist ;

public string warning_emailValidated ;

public string warning_sendToEmail ;

public string validate_email ;

public string warning_recoverPassword ;

public string wrong_validationCode ;

public UnityEngine.UI.Text title_accept_privacy ;

public UnityEngine.UI.Text panel_privacy_accept ;

public  string txt ;

[Header("scene_register")]
public UnityEngine.UI.Text txt_inputField_username ;

public UnityEngine.UI.Text txt_inputField_nickname ;

public UnityEngine.UI.Text txt_if_registerEmail ;

public UnityEngine.UI.Text txt_inputField_confirm_email ;

public UnityEngine.UI.Text txt_if_registerPassword ;

public UnityEngine.UI.Text txt_inputField_confirmpassword ;

public UnityEngine.UI.Text txt_inputField_schoolName ;

public UnityEngine.UI.Text txt_btn_chooseSchool ;

public UnityEngine.UI.Text txt_btn_addSchool ;

public UnityEngine.UI.Text txt_studentRegistration ;

public UnityEngine.UI.Text txt_titleEditStudent ;

public UnityEngine.UI.Text txt_btn_register ;

public UnityEngine.UI.Text txt_btn_submit ;

public string dropDownCountry ;

public string dropDownSchool ;

/// <summary>
/// setLang_register fills these strings with the one-argument getText, so their Inspector values
/// are replaced even when no language data exists.
/// </summary>
public string register_dropDownCountry ;

public string passwordsNotMatch ;

public string register_fillFields ;

public string emailExists ;

public string registSucess ;

public string emailInvalid ;

public string internalError ;

public string emailDifferent ;

public UnityEngine.UI.Text txt_username ;

public UnityEngine.UI.Text txt_nickname ;

public UnityEngine.UI.Text txt_language ;

public UnityEngine.UI.Text txt_country_school ;

public UnityEngine.UI.Text txt_school ;

public UnityEngine.UI.Text txt_yes ;

public UnityEngine.UI.Text txt_read_privacy ;

public UnityEngine.UI.Text txt_btn_privacy ;

[Header("scene_geocaching")]
public UnityEngine.UI.Text lbl_dd_year ;

public UnityEngine.UI.Text lbl_dd_chapter ;

public UnityEngine.UI.Text lbl_dd_theme ;

public UnityEngine.UI.Text txt_btn_filter ;

public UnityEngine.UI.Text txt_btn_olgMsgs ;

public UnityEngine.UI.Text txt_btn_openQuestionScene ;

public UnityEngine.UI.Text txt_btn_calibrate ;

public UnityEngine.UI.Text lbl_InputPlaceholderEndereco ;

public UnityEngine.UI.Text lbl_radius ;

/// <summary>
/// Holds a translation rather than a label; setLang_geocaching assigns it even when no geocaching
/// Text is wired.
/// </summary>
public  string txt_dd_opTodos ;

[Header("scene_choose_worksheet")]
public UnityEngine.UI.Text txt_btn_fazerExercicios ;

public UnityEngine.UI.Text txt_btn_avaliarOutros ;

public UnityEngine.UI.Text txt_currentUser_points ;

public UnityEngine.UI.Text txt_rankPoints ;

public UnityEngine.UI.Text txt_scene_info ;

public UnityEngine.UI.Text txt_year ;

public UnityEngine.UI.Text txt_chapter ;

public UnityEngine.UI.Text txt_theme ;

public UnityEngine.UI.Text txt_worksheet ;

public UnityEngine.UI.Text txt_difficulty_beginner ;

public UnityEngine.UI.Text txt_difficulty_intermediate ;

public UnityEngine.UI.Text txt_difficulty_advanced ;

public UnityEngine.UI.Text txt_difficulty_exams ;

public UnityEngine.UI.Text txt_difficulty_geocache ;

public UnityEngine.UI.Text txt_difficulty_revision ;

public UnityEngine.UI.Text txt_btnConta ;

public UnityEngine.UI.Text txt_btnChangePassword ;

public UnityEngine.UI.Text txt_btnSubmitNewPassword ;

public UnityEngine.UI.Text txt_inputField_groupCode ;

public UnityEngine.UI.Text txt_actualPassword ;

public UnityEngine.UI.Text txt_newPassword ;

public UnityEngine.UI.Text txt_repeatPassword ;

public UnityEngine.UI.Text txt_ranking ;

public UnityEngine.UI.Text txt_listScore_name ;

public UnityEngine.UI.Text txt_help_worksheet_levels ;

public UnityEngine.UI.Text txt_help_game_rules ;

public UnityEngine.UI.Text title_joinSubject ;

public UnityEngine.UI.Text txt_btn_addSubject ;

public UnityEngine.UI.Text txt_btn_joinSubject ;

public UnityEngine.UI.Text txt_btn_join_group ;

public UnityEngine.UI.Text txt_iFieldGroup ;

public UnityEngine.UI.Text txt_pHolder_iFieldGroup ;

public UnityEngine.UI.Text txt_btn_addGroup ;

public UnityEngine.UI.Text txt_logout ;

public UnityEngine.UI.Text txt_quit ;

public UnityEngine.UI.Text txt_blocked_geocaching ;

public UnityEngine.UI.Text txt_btn_geocaching ;

/// <summary>
/// Must hold at least three options when assigned, since setLang_choose_worksheet writes options 0
/// to 2 by index.
/// </summary>
public UnityEngine.UI.Dropdown dropdownClassifications ;

public string subjectAdded ;

public string chooseSubject ;

public string invalidGroupCode ;

public string chooseGroup_fillField ;

public string groupAdded ;

public string passwordNotMatch ;

public string currentPasswordNotMatch ;

public string passwordChanged ;

/// <summary>
/// Receives the "chooseSubject" translation in setLang_choose_worksheet.
/// </summary>
public string chooseSubject_ddGroupCode ;

public string fillFields ;

public string DropdownClassifications ;

[Header("scene_play_questions")]
public UnityEngine.UI.Text txtBeginner ;

public UnityEngine.UI.Text txtIntermediate ;

public UnityEngine.UI.Text txtAdvanced ;

public UnityEngine.UI.Text txtAnswered ;

public UnityEngine.UI.Text txt_exams ;

public UnityEngine.UI.Text txt_geocache ;

public UnityEngine.UI.Text txtPicture ;

public UnityEngine.UI.Text txt_conciseVideo ;

public UnityEngine.UI.Text txt_detailedVideo ;

public UnityEngine.UI.Text txt_submit_pointsAndMulchoice ;

public UnityEngine.UI.Text txt_inputField_points ;

public UnityEngine.UI.Text txt_emptyWS_Msg ;

public UnityEngine.UI.Text txt_questionTitle_nav_panel ;

public UnityEngine.UI.Text txt_alineaTitle_nav_panel ;

public UnityEngine.UI.Text txt_showWorkSheet ;

public UnityEngine.UI.Text txt_btn_true ;

public UnityEngine.UI.Text txt_btn_false ;

public UnityEngine.UI.Text txt_pointsConfirmation ;

public UnityEngine.UI.Text txt_rate_worksheet ;

public UnityEngine.UI.Text txt_enter_comment ;

public UnityEngine.UI.Text txt_btn_submit_rate_worksheet ;

public UnityEngine.UI.Text txt_warningStars ;

/// <summary>
/// Filled in setLang_play_questions; txt_true and txt_false read the "letter_" keys, while the true
/// and false buttons use the "option_" keys.
/// </summary>
public string showInstruction ;

public string showWorkSheet ;

public string txt_true ;

public string txt_false ;

public UnityEngine.UI.Text txt_auto_eval_title ;

public UnityEngine.UI.Text txt_peer_eval_title ;

/// <summary>
/// Unity calls Start once before the first frame. The first lookup, inside setLang_all_scene,
/// parses and caches the table, and every later setter reuses it. setLang_chat runs twice and
/// writes the same values the second time.
/// </summary>
public virtual void  Start (){
setLang_all_scene ();
setLang_geocaching ();
setLang_play_questions ();
setLang_chat();
setLang_choose_worksheet ();
setLang_chat ();
setLang_login();
setLang_register();
setLang_aderir_disciplina ();

}

/// <summary>
/// Returns a translation in one of three forms. If no table could be parsed, it returns
/// string.Empty. If the key has no entry, it returns a marker; for example, key "btn_add" gives
/// "key:btn_add has no translation". Otherwise it returns the entry converted to string. A missing
/// key is detected by comparing the indexed node with null.
/// </summary>
public virtual string getText (string key){
// Lazy parse: if parsing gives no table, lang_data stays null and the parse is tried again on the
// next call.
if(lang_data == null)
lang_data = SimpleJSON.JSON.Parse(PlayerPrefs.GetString("langData"));
return(lang_data == null ?  string.Empty : ((lang_data["app_language"][key] != null) ? ((string)lang_data["app_language"][key]) : ("key:" + key + " has no translation")));
}

/// <summary>
/// Same lookup, with my_text_object as the fallback. It is returned when no table could be parsed
/// and when the entry compares equal to string.Empty. A missing key still returns the "has no
/// translation" marker, not the fallback, so a label keeps its scene text only when the data is
/// absent or blank for that key.
/// </summary>
public virtual string getText (string key, string my_text_object){
if(lang_data == null)
lang_data = SimpleJSON.JSON.Parse(PlayerPrefs.GetString("langData"));
return(lang_data == null      ?       my_text_object  : ((lang_data["app_language"][key] != null) ? (((lang_data["app_language"][key] != (object)string.Empty)) ? ((string)lang_data["app_language"][key]) : my_text_object) : ("key:" + key + " has no translation")));
}

/// <summary>
/// Drops the cached table so the next getText re-reads "langData"; without this, a changed language
/// keeps using the old table. Labels already written keep their text until a setLang_ method runs
/// again.
/// </summary>
public virtual void cleanData (){
lang_data = null;
}

/// <summary>
/// Uses the two-argument lookup, so the title keeps its scene text when there is no language data.
/// </summary>
public virtual void setLang_all_scene (){
if(txt_titleMilage != null)
{
txt_titleMilage.text = getText("txtmilage",txt_titleMilage.text);
}
}

/// <summary>
/// One-argument lookups: without language data, each assigned label becomes an empty string. Keys
/// are shared: both submit labels use "btn_add", and the join-group label and its placeholder both
/// use "subTitleNewGroup".
/// </summary>
public virtual void setLang_aderir_disciplina (){
if(lbl_SubmitSubject != null)
{
lbl_SubmitSubject.text = getText("btn_add");
}
if(lbl_JoinSubject != null)
{
lbl_JoinSubject.text = getText("btn_join_subject");
}
if(lbl_DropdownSubject != null)
{
lbl_DropdownSubject.text = getText("yeartext");
}
if(lbl_SubmitGroup != null)
{
lbl_SubmitGroup.text = getText("btn_add");
}
if(lbl_JoinGroup != null)
{
lbl_JoinGroup.text = getText("subTitleNewGroup");
}
if(lbl_InputfieldGroup != null)
{
lbl_InputfieldGroup.text = getText("ifgroupcode");
}
if(lbl_InputPlaceHolderGroup != null)
{
lbl_InputPlaceHolderGroup.text = getText("subTitleNewGroup");
}
}
/// <summary>
/// Fills the chat button, message field and older-messages labels; "txt_chat_older" is also used by
/// setLang_geocaching.
/// </summary>
public virtual void setLang_chat (){
if(txt_btn_sendChat != null)
{
txt_btn_sendChat.text = getText("btnSendChat");
}
if(txt_inputField_message != null)
{
txt_inputField_message.text = getText("InputFieldMessage");
}
if(txt_btn_oldMsg != null)
{
txt_btn_oldMsg.text = getText("txt_chat_older");
}

// Options 0 and 1 are indexed directly, so an assigned dropdown with fewer than two options makes
// the list access throw and stops this method.
if(dropdownChat != null)
{
dropdownChat.options[0].text = getText("txt_teacher");
dropdownChat.options[1].text = getText("dropdownclassifications4");
}
}

/// <summary>
/// Every Text update here passes the current text as the fallback, except the two privacy texts,
/// which use the one-argument lookup and become empty without language data.
/// </summary>
public virtual void setLang_login (){
if(txt_inputField_email != null)
{
txt_inputField_email.text = getText("t_inputfield_email",txt_inputField_email.text);
}
if(txt_inputField_password != null)
{
txt_inputField_password.text = getText("t_inputfield_password",txt_inputField_password.text);
}
if(txt_btn_login != null)
{
txt_btn_login.text = getText("t_button_entrar",txt_btn_login.text);
}
if(txt_btn_registar != null)
{
txt_btn_registar.text = getText("t_btn_registar",txt_btn_registar.text);
}
if(txt_inputField_validateCode != null)
{
txt_inputField_validateCode.text = getText("InputFieldValidateCode",txt_inputField_validateCode.text);
}
if(txt_btn_forgotValidateCode != null)
{
txt_btn_forgotValidateCode.text = getText("btnForgotValidateCode",txt_btn_forgotValidateCode.text);
}
if(txt_btn_validateAccount != null)
{
txt_btn_validateAccount.text = getText("btnValidateAccount",txt_btn_validateAccount.text);
}
if(txt_recoverPassword_title != null)
{
txt_recoverPassword_title.text = getText("txt_recoverPassword_title",txt_recoverPassword_title.text);
}
if(txt_btn_sendMail != null)
{
txt_btn_sendMail.text = getText("Button_sendMail",txt_btn_sendMail.text);
}
if(txt_btn_cancel != null)
{
txt_btn_cancel.text = getText("btn_cancel",txt_btn_cancel.text);
}
if(txt_btn_recoverPassword != null)
{
txt_btn_recoverPassword.text = getText("btn_recover_password",txt_btn_recoverPassword.text);
}
if(txt_btn_gpsRetry != null)
{
txt_btn_gpsRetry.text = getText("txt_continue",txt_btn_gpsRetry.text);
}
if(txt_btn_gpsClose != null)
{
txt_btn_gpsClose.text = getText("txt_exit",txt_btn_gpsClose.text);
}
if(txt_gpsValidationMsg != null)
{
txt_gpsValidationMsg.text = getText("txt_activate_location_service",txt_gpsValidationMsg.text);
}
if(title_accept_privacy != null)
{
title_accept_privacy.text = getText("txt_msg_accept_privacy_title");
}
if(panel_privacy_accept != null)
{
panel_privacy_accept.text = getText("txt_msg_privacy_accept_panel");
}
// These strings are assigned whether or not any Text is wired. warning_emptyfields reads
// "btn_register", the same key the register and choose-worksheet setters use for their fill-fields
// messages.
warning_emailEmptyfield = getText("txtfillfieldwarning",warning_emailEmptyfield);
validate_email = getText("txtValidateEmail",validate_email);
warning_emptyfields = getText("btn_register",warning_emptyfields);
warning_login = getText("txtwarning",warning_login);
warning_accountNotExist = getText("txtWarningAccountNotExist",warning_accountNotExist);
warning_emailValidated = getText("txtWarningEmailValidated",warning_emailValidated);
warning_sendToEmail = getText("txtWarningSendToEmail",warning_sendToEmail);
warning_recoverPassword = getText("txtRecoverPassword",warning_recoverPassword);
wrong_validationCode = getText("wrong_validation_code",wrong_validationCode);
}
/// <summary>
/// Unlike setLang_login, every lookup here uses the one-argument getText, so without language data
/// each assigned label and each message string becomes an empty string.
/// </summary>
public virtual void setLang_register (){
if(txt_inputField_username != null)
{
txt_inputField_username.text = getText("username");
}
if(txt_inputField_nickname != null)
{
txt_inputField_nickname.text = getText("txtnickname");
}
if(txt_if_registerEmail != null)
{
txt_if_registerEmail.text = getText("register_email");
}
if(txt_inputField_confirm_email != null)
{
txt_inputField_confirm_email.text = getText("txt_email_confirm");
}
if(txt_if_registerPassword != null)
{
txt_if_registerPassword.text = getText("Password");
}
if(txt_inputField_confirmpassword != null)
{
txt_inputField_confirmpassword.text = getText("confirmpassword");
}
if(txt_inputField_schoolName != null)
{
txt_inputField_schoolName.text = getText("schoolname");
}
if(txt_btn_chooseSchool != null)
{
txt_btn_chooseSchool.text = getText("btnChooseSchool");
}
if(txt_btn_addSchool != null)
{
txt_btn_addSchool.text = getText("btnaddschool");
}
if(txt_studentRegistration != null)
{
txt_studentRegistration.text = getText("labelstudentregistration");
}


// Reads "txtStudentRegistration", a different key from the "labelstudentregistration" used just
// above.
if(txt_titleEditStudent != null)
{
txt_titleEditStudent.text = getText("txtStudentRegistration");
}

if(txt_btn_register != null)
{
txt_btn_register.text = getText("t_btn_registar");
}
if(txt_btn_submit != null)
{
txt_btn_submit.text = getText("btn_submit");
}
// Assigned regardless of which Text fields are wired; dropDownSchool shares "dropdown_school" with
// the school label further down.
register_dropDownCountry = getText("dropdown_country");
dropDownSchool = getText("dropdown_school");
passwordsNotMatch = getText("txtpasswordwarning");
register_fillFields = getText("btn_register");
emailExists = getText("txtwarningemail");
registSucess = getText("txtwarningregistotext");
emailInvalid = getText("invalid_email");
internalError = getText("internal_server_error");
emailDifferent = getText("txt_email_different");
// These profile labels reuse keys from the input fields above: "username" and "txtnickname".
if(txt_username != null)
{
txt_username.text = getText("username");
}
if(txt_nickname != null)
{
txt_nickname.text = getText("txtnickname");
}
if(txt_language != null)
{
txt_language.text = getText("txtlanguage");
}
if(txt_country_school != null)
{
txt_country_school.text = getText("countryschool");
}
if(txt_school != null)
{
txt_school.text = getText("dropdown_school");
}
if(txt_yes != null)
{
txt_yes.text = getText("txt_yes");
}
if(txt_read_privacy != null)
{
txt_read_privacy.text = getText("txt_read_privacy");
}
if(txt_btn_privacy != null)
{
txt_btn_privacy.text = getText("txt_btn_privacy");
}
}
/// <summary>
/// The year, chapter and theme labels use the same keys as the matching labels in
/// setLang_choose_worksheet. All lookups use the one-argument getText.
/// </summary>
public virtual void setLang_geocaching (){
if(lbl_dd_year != null)
{
lbl_dd_year.text = getText("yeartext");
}
if(lbl_dd_chapter != null)
{
lbl_dd_chapter.text = getText("chaptertext");
}
if(lbl_dd_theme != null)
{
lbl_dd_theme.text = getText("themetext");
}
if(txt_btn_filter != null)
{
txt_btn_filter.text = getText("btn_filter");
}
if(txt_btn_olgMsgs != null)
{
txt_btn_olgMsgs.text = getText("txt_chat_older");
}
if(txt_btn_openQuestionScene != null)
{
txt_btn_openQuestionScene.text = getText("txt_show_worksheet");
}
if(txt_btn_calibrate != null)
{
txt_btn_calibrate.text = getText("txt_calibrate");
}
if(lbl_InputPlaceholderEndereco != null)
{
lbl_InputPlaceholderEndereco.text = getText("txt_enter_location");
}
if(lbl_radius != null)
{
lbl_radius.text = getText("txt_radius");
}
// A plain string for other code to read, assigned even when none of the Text fields above is set.
txt_dd_opTodos = getText("txt_dd_opTodos");
}
/// <summary>
/// The largest setter: worksheet, difficulty, account, password, ranking, subject and group labels,
/// then the dropdown captions, then the public message strings, all with one-argument lookups.
/// </summary>
public virtual void setLang_choose_worksheet (){
if(txt_btn_fazerExercicios != null)
{
txt_btn_fazerExercicios.text = getText("btn_fazerexercicios");
}
if(txt_btn_avaliarOutros != null)
{
txt_btn_avaliarOutros.text = getText("btn_avaliaroutros");
}
if(txt_currentUser_points != null)
{
txt_currentUser_points.text = getText("labelpoints");
}
if(txt_rankPoints != null)
{
txt_rankPoints.text = getText("labelpoints");
}
if(txt_scene_info != null)
{
txt_scene_info.text = getText("txt_choose_theme_level");
}
if(txt_year != null)
{
txt_year.text = getText("yeartext");
}
if(txt_chapter != null)
{
txt_chapter.text = getText("chaptertext");
}
if(txt_theme != null)
{
txt_theme.text = getText("themetext");
}
if(txt_worksheet != null)
{
txt_worksheet.text = getText("worksheettext");
}
if(txt_worksheet != null)
{
txt_worksheet.text = getText("worksheettext");
}
if(txt_difficulty_beginner != null)
{
txt_difficulty_beginner.text = getText("txtbeginner");
}
if(txt_difficulty_intermediate != null)
{
txt_difficulty_intermediate.text = getText("txtintermediate");
}
if(txt_difficulty_advanced != null)
{
txt_difficulty_advanced.text = getText("txtadvanced");
}
if(txt_difficulty_exams != null)
{
// The exam and geocache captions read the "help_" keys; setLang_play_questions uses the same keys
// for its own captions.
txt_difficulty_exams.text = getText("help_exams");
}
if(txt_difficulty_geocache != null)
{
txt_difficulty_geocache.text = getText("help_geocaching");
}
if(txt_difficulty_revision != null)
{
txt_difficulty_revision.text = getText("txt_revision");
}
if(txt_btnConta != null)
{
txt_btnConta.text = getText("btnconta");
}
if(txt_btnChangePassword != null)
{
txt_btnChangePassword.text = getText("btnchangepassword");
}
if(txt_btnSubmitNewPassword != null)
{
txt_btnSubmitNewPassword.text = getText("btnsubmitnewpassword");
}
if(txt_inputField_groupCode != null)
{
txt_inputField_groupCode.text = getText("ifgroupcode");
}
if(txt_actualPassword != null)
{
txt_actualPassword.text = getText("actualpassword");
}
if(txt_newPassword != null)
{
txt_newPassword.text = getText("newpassword");
}
if(txt_repeatPassword != null)
{
txt_repeatPassword.text = getText("repeatpassword_repeat");
}
if(txt_ranking != null)
{
txt_ranking.text = getText("txtranking");
}
if(txt_listScore_name != null)
{
txt_listScore_name.text = getText("txttop10");
}
// The subject and group labels here repeat the keys from setLang_aderir_disciplina: "yeartext",
// "btn_add", "btn_join_subject", "subTitleNewGroup" and "ifgroupcode".
if(title_joinSubject != null)
{
title_joinSubject.text = getText("yeartext");
}
if(txt_btn_addSubject != null)
{
txt_btn_addSubject.text = getText("btn_add");
}
if(txt_btn_joinSubject != null)
{
txt_btn_joinSubject.text = getText("btn_join_subject");
}
if(txt_btn_join_group != null)
{
txt_btn_join_group.text = getText("subTitleNewGroup");
}
if(txt_pHolder_iFieldGroup != null)
{
txt_pHolder_iFieldGroup.text = getText("subTitleNewGroup");
}
if(txt_iFieldGroup != null)
{
txt_iFieldGroup.text = getText("ifgroupcode");
}
if(txt_btn_addGroup != null)
{
txt_btn_addGroup.text = getText("btn_add");
}
if(txt_logout != null)
{
txt_logout.text = getText("btn_logout");
}
if(txt_quit != null)
{
txt_quit.text = getText("txt_exit");
}
if(txt_blocked_geocaching != null)
{
txt_blocked_geocaching.text = getText("blockedGeocache");
}
if(txt_btn_geocaching != null)
{
txt_btn_geocaching.text = getText("btn_geocaching");
}
if(txt_help_worksheet_levels != null)
{
txt_help_worksheet_levels.text = getText("help_worksheet_levels");
// Turns each two-character backslash-n sequence in the stored text into a real line break, so text
// stored as A\nB shows A and B on separate lines. The replace also runs on the marker and on empty
// results, where it changes nothing.
txt_help_worksheet_levels.text = txt_help_worksheet_levels.text.Replace("\\n", "\n");
}
if(txt_help_game_rules != null)
{
// Same lookup and line-break conversion as the levels help above.
txt_help_game_rules.text = getText("help_game_rules");
txt_help_game_rules.text = txt_help_game_rules.text.Replace("\\n", "\n");
}

// Writes options 0 to 2 by index, so the dropdown needs at least three options.
if(dropdownClassifications != null)
{
dropdownClassifications.options[0].text = getText("dropdown_school");
// Option 1 shows the saved "country_name" preference as it is, not a translation, so its text
// depends on what was stored under that key.
dropdownClassifications.options[1].text = PlayerPrefs.GetString("country_name");
dropdownClassifications.options[2].text = getText("dropdownclassifications3");
}



// Assigned even when no Text is wired. chooseSubject_ddGroupCode takes the "chooseSubject" key,
// and chooseGroup_fillField shares "txtfillfieldwarning" with the login e-mail warning.
subjectAdded = getText("subjectAdded");
chooseSubject_ddGroupCode = getText("chooseSubject");
invalidGroupCode = getText("txtcodegroupvalidate");
chooseGroup_fillField  = getText("txtfillfieldwarning");
groupAdded = getText("txtcodegroupsucess");
fillFields = getText("btn_register");
passwordNotMatch = getText("txtpasswordwarning");
currentPasswordNotMatch = getText("CurrentPasswordNotMatch");
passwordChanged = getText("txtpasswordchangesucess");

}
/// <summary>
/// Fills the question-play captions with one-argument lookups, so without language data each
/// assigned label becomes empty.
/// </summary>
public virtual void setLang_play_questions (){
if(txt_auto_eval_title != null)
{
// The self- and peer-evaluation titles read "txt_self" and "txt_peer".
txt_auto_eval_title.text = getText("txt_self");
}
if(txt_peer_eval_title != null)
{
txt_peer_eval_title.text = getText("txt_peer");
}
if(txtBeginner != null)
{
txtBeginner.text = getText("txtbeginner");
}
if(txtIntermediate != null)
{
txtIntermediate.text = getText("txtintermediate");
}
if(txtAdvanced != null)
{
txtAdvanced.text = getText("txtadvanced");
}
if(txt_exams != null)
{
txt_exams.text = getText("help_exams");
}
if(txt_geocache != null)
{
txt_geocache.text = getText("help_geocaching");
}
if(txtAnswered != null)
{
txtAnswered.text = getText("txtanswered");
}
if(txtPicture != null)
{
txtPicture.text = getText("txtpicture");
}
if(txt_conciseVideo != null)
{
txt_conciseVideo.text = getText("btn_concisevideo");
}
if(txt_detailedVideo != null)
{
txt_detailedVideo.text = getText("btn_detailedvideo");
}
if(txt_submit_pointsAndMulchoice != null)
{
txt_submit_pointsAndMulchoice.text = getText("btnsubmitopcaoescolhida");
}
if(txt_inputField_points != null)
{
txt_inputField_points.text = getText("labelpoints");
}
if(txt_emptyWS_Msg != null)
{
txt_emptyWS_Msg.text = getText("worksheet_empty");
}
if(txt_questionTitle_nav_panel != null)
{
txt_questionTitle_nav_panel.text = getText("txtquestion_np");
}
if(txt_alineaTitle_nav_panel != null)
{
txt_alineaTitle_nav_panel.text = getText("txtsubquestion_np");
}
if(txt_showWorkSheet != null)
{
// This label and the showWorkSheet string both read "txt_question".
txt_showWorkSheet.text = getText("txt_question");
}
if(txt_btn_true != null)
{
txt_btn_true.text = getText("option_true");
}
if(txt_btn_false != null)
{
txt_btn_false.text = getText("option_false");
}
if(txt_pointsConfirmation != null)
{
txt_pointsConfirmation.text = getText("txt_pointsConfirmation");
}
if(txt_rate_worksheet != null)
{
txt_rate_worksheet.text = getText("rate_worksheet");
}
if(txt_enter_comment != null)
{
txt_enter_comment.text = getText("enter_comment");
}
if(txt_btn_submit_rate_worksheet != null)
{
txt_btn_submit_rate_worksheet.text = getText("btn_submit");
}
if(txt_warningStars != null)
{
txt_warningStars.text = getText("txt_choose_stars");
}
// Assigned whether or not any Text above is wired; showInstruction reads "txt_evaluation".
showInstruction = getText("txt_evaluation");
showWorkSheet = getText("txt_question");
txt_true = getText("letter_true");
txt_false = getText("letter_false");

}
/// <summary>
/// Has an empty body, so calling it does nothing unless a subclass overrides it.
/// </summary>
public virtual void Main (){
}
}
