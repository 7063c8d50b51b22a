// Stand-in of the app's web server: the endpoints under /milageapp/ that the scripts call.
// Every answer is computed from the state (Store) and the request. Values are written as JSON
// strings ("true"/"false", numbers as text), as the scripts read them with SimpleJSON and
// compare strings; statuses and error texts are the ones the scripts compare against.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace Server
{
    public partial class AppServer
    {
        static readonly Dictionary<string, Func<AppServer, Req, Reply>> Api = new Dictionary<string, Func<AppServer, Req, Reply>>
        {
            ["find_configuration"] = (s, r) => s.FindConfiguration(r),
            ["refresh_form_subjects"] = (s, r) => s.RefreshFormSubjects(r),
            ["translate_language"] = (s, r) => s.TranslateLanguage(r),
            ["register_user"] = (s, r) => s.RegisterUser(r),
            ["sendemail"] = (s, r) => s.SendEmail(r),
            ["validate_email"] = (s, r) => s.ValidateEmail(r),
            ["privacy_policy"] = (s, r) => s.PrivacyPolicy(r),
            ["change"] = (s, r) => s.ChangePassword(r),
            ["get_languages"] = (s, r) => s.GetLanguages(r),
            ["get_countries"] = (s, r) => s.GetCountries(r),
            ["get_schools"] = (s, r) => s.GetSchools(r),
            ["get_groupcodes"] = (s, r) => s.GetGroupCodes(r),
            ["add_groupcode"] = (s, r) => s.AddGroupCode(r),
            ["refreshform2"] = (s, r) => s.RefreshForm2(r),
            ["refreshform3"] = (s, r) => s.RefreshForm3(r),
            ["refreshform4"] = (s, r) => s.RefreshForm4(r),
            ["get_questions"] = (s, r) => s.GetQuestions(r),
            ["get_question_image"] = (s, r) => s.GetQuestionImage(r),
            ["get_alinea_file"] = (s, r) => s.GetAlineaFile(r),
            ["get_worksheet_pdf_file"] = (s, r) => s.GetWorksheetPdfFile(r),
            ["get_image_school"] = (s, r) => s.GetImageSchool(r),
            ["upload_problem_resolution"] = (s, r) => s.UploadProblemResolution(r),
            ["get_resolution_image"] = (s, r) => s.GetResolutionImage(r),
            ["upload_evaluation_points"] = (s, r) => s.UploadEvaluationPoints(r),
            ["get_classifications"] = (s, r) => s.GetClassifications(r),
            ["upload_worksheet_rating"] = (s, r) => s.UploadWorksheetRating(r),
            ["show_worksheet_ratings"] = (s, r) => s.ShowWorksheetRatings(r),
            ["upload_chat"] = (s, r) => s.UploadChat(r),
            ["get_chat"] = (s, r) => s.GetChat(r),
            ["upload_radius"] = (s, r) => s.UploadRadius(r),
            ["upload_worksheet_activated"] = (s, r) => s.UploadWorksheetActivated(r),
        };

        static string S(int v) => v.ToString(CultureInfo.InvariantCulture);
        static string S(double v) => v.ToString("0.0", CultureInfo.InvariantCulture);
        static string B(bool v) => v ? "true" : "false";
        static Reply Status(string status, int code = 200) => Reply.Json(new JsonObject { ["status"] = status }, code);
        static Reply WrongParameters() => Status("wrong parameters", 400);
        static bool IsTrue(string v) => string.Equals(v?.Trim(), "true", StringComparison.OrdinalIgnoreCase);
        static JsonArray JArr(IEnumerable<JsonNode> items) => new JsonArray(items.ToArray());

        // ---- configuration, sign-in, labels ----

        /// <summary>appConstants: this server's own address as both the primary and the secondary server.</summary>
        Reply FindConfiguration(Req r) => Reply.Json(new JsonObject
        {
            ["status"] = "Ok",
            ["server_configuration"] = new JsonObject { ["primary_http"] = r.BaseUrl, ["secondary_http"] = r.BaseUrl },
        });

        /// <summary>Sign-in and refresh: the user's record ("teacher"), their years with the group settings,
        /// their total points ("classification"); with geocaching=ALL also every geocaching worksheet of
        /// their years. A wrong e-mail or password gives a teacher_status that is not "Ok".</summary>
        Reply RefreshFormSubjects(Req r)
        {
            var u = store.UserByEmail(r["email"]);
            if (u == null || u.Password != r["pass"])
                return Reply.Json(new JsonObject
                {
                    ["teacher_status"] = "Wrong email or password",
                    ["status"] = "Wrong email or password",
                    ["teacher"] = new JsonObject { ["status"] = "Wrong email or password" },
                    ["years"] = new JsonArray(),
                });
            var years = store.YearsOf(u);
            string total = S(store.Total(u));
            var o = new JsonObject
            {
                ["teacher_status"] = "Ok",
                ["status"] = "Ok",
                ["teacher"] = TeacherJson(u, total),
                ["classification"] = total,
                ["years"] = JArr(years.Select(x => YearJson(x.year, x.code, r.BaseUrl))),
                ["milage_config"] = new JsonObject { ["chat_update_time"] = store.Config.ChatUpdateTime },
            };
            if (IsAll(r))
                o["worksheets"] = JArr(years.SelectMany(x => WorksheetsOf(x.year)).Where(w => w.IsGeocaching).Select(w => WorksheetJson(w, u, u.Id)));
            return Reply.Json(o);
        }

        static bool IsAll(Req r) => r.Is("geocaching", "ALL");

        static IEnumerable<WorksheetRec> WorksheetsOf(YearRec y) => y.Chapters.SelectMany(c => c.Themes).SelectMany(t => t.Worksheets);

        JsonObject TeacherJson(UserRec u, string total)
        {
            var school = store.School(u.IdSchool);
            var country = store.Country(school?.CodeCountry ?? "");
            return new JsonObject
            {
                ["status"] = "Ok",
                ["id_teacher"] = S(u.Id),
                ["teacher_name"] = u.Name,
                ["first_last_name"] = u.Name,
                ["nickname"] = u.Nickname,
                ["email"] = u.Email,
                ["id_school"] = S(u.IdSchool),
                ["school_name"] = school?.SchoolName ?? "",
                ["code_country"] = country?.Id ?? "",
                ["country_name"] = country?.Country ?? "",
                ["application_language"] = u.Language,
                ["is_student"] = B(u.IsStudent),
                ["validated"] = B(u.Validated),
                ["code_validate_email"] = u.CodeValidateEmail,
                ["policy"] = B(u.Policy),
                ["total_points"] = total,
                ["exams"] = B(u.Exams),
                ["geocaching"] = B(u.Geocaching),
                ["revision_worksheet"] = B(u.RevisionWorksheet),
                ["pdf_file"] = B(u.PdfFile),
                ["radius"] = S(u.Radius > 0 ? u.Radius : store.Config.DefaultRadius),
                ["maximum_radius"] = S(store.Config.MaximumRadius),
                ["number_images_cash"] = store.Config.NumberImagesCash,
                ["user_allow_4_multiple_photos"] = S(u.MultiplePhotos),
                ["max_file_size_upload_videos"] = store.Config.MaxFileSizeUploadVideos,
            };
        }

        JsonObject YearJson(YearRec y, GroupCodeRec g, string baseUrl)
        {
            bool group = g.Kind == "GROUP";
            var teacher = group ? store.User(g.IdTeacher) : null;
            return new JsonObject
            {
                ["id_year"] = S(y.IdYear),
                ["year_description"] = y.YearDescription,
                ["group_code"] = g.GroupCode,
                ["id_group"] = group ? S(g.IdGroup) : "0",
                ["group_name"] = group ? g.GroupName : "",
                ["teachername_group"] = teacher?.Name ?? "",
                ["id_teacher_group"] = teacher != null ? S(teacher.Id) : "0",
                ["subject_peer_evaluation"] = B(y.PeerEvaluation),
                ["subject_competition"] = y.Competition,
                ["subject_allow_4_multiple_photos"] = S(y.MultiplePhotos),
                ["subject_vote_4_favorites"] = B(y.VoteForFavorites),
                ["number_options_multiple_choice"] = S(y.OptionsMultipleChoice),
                ["http"] = baseUrl,
            };
        }

        /// <summary>The labels of a language (unknown names get English); with what_todo=GET_STAMP only its time stamp.</summary>
        Reply TranslateLanguage(Req r)
        {
            var lang = store.Lang(r["language"]);
            var o = new JsonObject { ["status"] = "Ok", ["time_stamp"] = lang.TimeStamp };
            if (!r.Is("what_todo", "GET_STAMP"))
            {
                var labels = new JsonObject();
                foreach (var kv in lang.Labels) labels[kv.Key] = kv.Value;
                o["app_language"] = labels;
            }
            return Reply.Json(o);
        }

        // ---- accounts ----

        static readonly Regex EmailPattern = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        /// <summary>what_todo=REGISTER (default): "Email already in use", "wrong parameters" or "Ok"; a new user
        /// is not validated and gets a validation code by mail. what_todo=EDIT changes name, nickname,
        /// country, school and language of id_user. A school_name instead of id_school adds that school to
        /// the country (where the country allows it).</summary>
        Reply RegisterUser(Req r)
        {
            bool edit = r.Is("what_todo", "EDIT");
            string email = r["email"].Trim();
            var country = store.Country(r["cod_country"].Trim());
            bool knownLanguage = !r.Has("language") || store.Languages.Any(l => string.Equals(l.Language, r["language"], StringComparison.OrdinalIgnoreCase));
            if (edit)
            {
                var u = store.User(r["id_user"]) ?? store.UserByEmail(email);
                if (u == null || (email != "" && !string.Equals(email, u.Email, StringComparison.OrdinalIgnoreCase)))
                    return Status("wrong parameters");
                int schoolId = u.IdSchool;
                if (country != null)
                {
                    var school = ResolveSchool(r, country);
                    if (school == null) return Status("wrong parameters");
                    schoolId = school.IdSchool;
                }
                if (!knownLanguage) return Status("wrong parameters");
                if (r.Has("name")) u.Name = r["name"].Trim();
                if (r.Has("nickname")) u.Nickname = r["nickname"].Trim();
                if (r.Has("language")) u.Language = store.Lang(r["language"]).Language;
                u.IdSchool = schoolId;
                return Status("Ok");
            }

            string name = r["name"].Trim(), nickname = r["nickname"].Trim(), password = r["password"];
            if (!EmailPattern.IsMatch(email) || password == "" || name == "" || nickname == "" || country == null || !knownLanguage)
                return Status("wrong parameters");
            if (store.UserByEmail(email) != null) return Status("Email already in use");
            var newSchool = ResolveSchool(r, country);
            if (newSchool == null) return Status("wrong parameters");
            var user = new UserRec
            {
                Id = store.Users.Max(x => x.Id) + 1,
                Email = email,
                Password = password,
                Name = name,
                Nickname = nickname,
                IdSchool = newSchool.IdSchool,
                Language = store.Lang(r["language"]).Language,
                IsStudent = !r.Has("is_student") || IsTrue(r["is_student"]),
                Policy = IsTrue(r["policy"]),
                Validated = false,
                CodeValidateEmail = NewCode(),
                Radius = store.Config.DefaultRadius,
                MultiplePhotos = 4,
            };
            store.Users.Add(user);
            SendMail(user.Email, "Your validation code",
                $"Hello {user.Name},\n\nyour account was created. Your validation code is: {user.CodeValidateEmail}\n" +
                "Enter it in the app after signing in to validate your e-mail.");
            return Status("Ok");
        }

        /// <summary>The chosen school of the country, or the named one (made when new and the country allows it).</summary>
        SchoolRec ResolveSchool(Req r, CountryRec country)
        {
            if (r.Has("school_name"))
            {
                string name = r["school_name"].Trim();
                var existing = store.Schools.FirstOrDefault(s => s.CodeCountry == country.Id && string.Equals(s.SchoolName, name, StringComparison.OrdinalIgnoreCase));
                if (existing != null) return existing;
                if (!country.AddSchools || name == "") return null;
                var school = new SchoolRec { IdSchool = store.Schools.Max(s => s.IdSchool) + 1, SchoolName = name, CodeCountry = country.Id };
                store.Schools.Add(school);
                return school;
            }
            var chosen = store.School(r.Int("id_school", -1));
            return chosen != null && chosen.CodeCountry == country.Id ? chosen : null;
        }

        static string NewCode()
        {
            const string chars = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
            return new string(Enumerable.Range(0, 6).Select(_ => chars[Random.Shared.Next(chars.Length)]).ToArray());
        }

        /// <summary>Mails the validation code (or, with what_todo=RECOVER_PASSWORD, the password) to a known
        /// e-mail; an unknown e-mail gives the status "Email not found".</summary>
        Reply SendEmail(Req r)
        {
            var u = store.UserByEmail(r["email"]);
            if (u == null) return Status("Email not found");
            if (r.Is("what_todo", "RECOVER_PASSWORD"))
                SendMail(u.Email, "Password recovery", $"Hello {u.Name},\n\nyou asked for your password. Your password is: {u.Password}");
            else
                SendMail(u.Email, "Your validation code", $"Hello {u.Name},\n\nyour validation code is: {u.CodeValidateEmail}");
            return Status("Ok");
        }

        /// <summary>Marks id_user's e-mail as validated when validate_code is the user's code; else the status
        /// "Wrong validation code".</summary>
        Reply ValidateEmail(Req r)
        {
            var u = store.User(r["id_user"]);
            if (u == null) return Status("User not found", 404);
            if (!string.Equals(r["validate_code"].Trim(), u.CodeValidateEmail, StringComparison.OrdinalIgnoreCase))
                return Status("Wrong validation code");
            u.Validated = true;
            return Status("Ok");
        }

        /// <summary>what_todo=SET&amp;id_user=N: the user accepts the current policy.
        /// what_todo=GET&amp;language=NAME answers the policy text in that language (English when unknown):
        /// {"status":"Ok","privacy_policy":"the text"}.</summary>
        Reply PrivacyPolicy(Req r)
        {
            string todo = r["what_todo"].ToUpperInvariant();
            if (todo == "SET")
            {
                var u = store.User(r["id_user"]);
                if (u == null) return Status("User not found", 404);
                u.Policy = true;
                return Status("Ok");
            }
            if (todo == "GET")
            {
                var lang = store.Lang(r["language"]);
                return Reply.Json(new JsonObject { ["status"] = "Ok", ["privacy_policy"] = lang.Policy });
            }
            return WrongParameters();
        }

        /// <summary>Password change: "error: old pass does not match" when the current password is wrong.</summary>
        Reply ChangePassword(Req r)
        {
            var u = store.User(r["id_user"]);
            if (u == null) return Status("error: user not found");
            if (u.Password != r["old"]) return Status("error: old pass does not match");
            if (r["new"] == "") return Status("error: new pass is empty");
            u.Password = r["new"];
            return Status("Ok");
        }

        // ---- lists for registration and joining ----

        Reply GetLanguages(Req r) => Reply.Json(new JsonObject
        {
            ["status"] = "Ok",
            ["languages"] = JArr(store.Languages.Select(l => (JsonNode)new JsonObject { ["language"] = l.Language })),
        });

        Reply GetCountries(Req r) => Reply.Json(new JsonObject
        {
            ["status"] = "Ok",
            ["countries"] = JArr(store.Countries.OrderBy(c => c.Country, StringComparer.Ordinal).Select(c => (JsonNode)new JsonObject
            {
                ["id"] = c.Id, ["country"] = c.Country, ["add_schools"] = B(c.AddSchools),
            })),
        });

        /// <summary>The schools of code_country (all schools when it is not given), by name.</summary>
        Reply GetSchools(Req r)
        {
            string code = r["code_country"].Trim();
            return Reply.Json(new JsonObject
            {
                ["status"] = "Ok",
                ["schools"] = JArr(store.Schools.Where(s => code == "" || string.Equals(s.CodeCountry, code, StringComparison.OrdinalIgnoreCase))
                    .OrderBy(s => s.SchoolName, StringComparer.Ordinal)
                    .Select(s => (JsonNode)new JsonObject { ["id_school"] = S(s.IdSchool), ["school_name"] = s.SchoolName })),
            });
        }

        /// <summary>The subject codes (kind SUBJECT) of code_country for id_subject: what "join a subject" lists.</summary>
        Reply GetGroupCodes(Req r)
        {
            var list = store.GroupCodes.Where(g => g.Kind == "SUBJECT"
                && string.Equals(g.CodeCountry, r["code_country"].Trim(), StringComparison.OrdinalIgnoreCase)
                && (!r.Has("id_subject") || string.Equals(store.Year(g.IdYear)?.IdSubject, r["id_subject"], StringComparison.OrdinalIgnoreCase)));
            return Reply.Json(new JsonObject
            {
                ["status"] = "Ok",
                ["group_codes"] = JArr(list.Select(g => (JsonNode)new JsonObject
                {
                    ["group_code"] = g.GroupCode, ["group_description"] = g.GroupDescription,
                })),
            });
        }

        /// <summary>Joins id_user to the subject or class group of group_code; "group_codes" holds the
        /// result: "GROUP CODE DOES NOT EXIST", "GROUP CODE ADDED" or "GROUP CODE ALREADY ADDED".</summary>
        Reply AddGroupCode(Req r)
        {
            var g = store.GroupCode(r["group_code"]);
            if (g == null) return Reply.Json(new JsonObject { ["status"] = "error", ["group_codes"] = "GROUP CODE DOES NOT EXIST" });
            var u = store.User(r["id_user"]);
            if (u == null) return Reply.Json(new JsonObject { ["status"] = "error", ["group_codes"] = "USER DOES NOT EXIST" }, 404);
            bool already = u.GroupCodes.Any(c => string.Equals(c, g.GroupCode, StringComparison.OrdinalIgnoreCase));
            if (!already) u.GroupCodes.Add(g.GroupCode);
            return Reply.Json(new JsonObject { ["status"] = "Ok", ["group_codes"] = already ? "GROUP CODE ALREADY ADDED" : "GROUP CODE ADDED" });
        }

        // ---- years, chapters, themes, worksheets ----

        /// <summary>Chapters of a year, the user's class group in it ("0" for none) and total points;
        /// geocaching=ALL adds the year's geocaching worksheets.</summary>
        Reply RefreshForm2(Req r)
        {
            var u = store.User(r["iduser"]);
            var y = store.Year(r["year"].Trim());
            var code = u == null || y == null ? null : store.YearsOf(u).Where(x => x.year == y).Select(x => x.code).FirstOrDefault();
            var o = new JsonObject
            {
                ["status"] = y == null ? "year not found" : "Ok",
                ["id_group"] = code != null && code.Kind == "GROUP" ? S(code.IdGroup) : "0",
                ["classification"] = u == null ? "0" : S(store.Total(u)),
                ["chapters"] = JArr((y?.Chapters ?? new List<ChapterRec>()).Select(c => (JsonNode)new JsonObject
                {
                    ["id_chapter"] = S(c.IdChapter), ["chapter_description"] = c.ChapterDescription,
                })),
            };
            if (IsAll(r) && y != null) o["worksheets"] = JArr(WorksheetsOf(y).Where(w => w.IsGeocaching).Select(w => WorksheetJson(w, u, u?.Id ?? 0)));
            return Reply.Json(o);
        }

        Reply RefreshForm3(Req r)
        {
            var u = store.User(r["iduser"]);
            var c = store.Chapter(r["chapter"].Trim());
            var o = new JsonObject
            {
                ["status"] = c == null ? "chapter not found" : "Ok",
                ["themes"] = JArr((c?.Themes ?? new List<ThemeRec>()).Select(t => (JsonNode)new JsonObject
                {
                    ["id_theme"] = S(t.IdTheme), ["theme_description"] = t.ThemeDescription,
                })),
            };
            if (IsAll(r) && c != null)
                o["worksheets"] = JArr(c.Themes.SelectMany(t => t.Worksheets).Where(w => w.IsGeocaching).Select(w => WorksheetJson(w, u, u?.Id ?? 0)));
            return Reply.Json(o);
        }

        /// <summary>The worksheets of a theme (geocaching=ALL: only the geocaching ones). A geocaching
        /// worksheet is blocked (worksheet_activated "false") until the user reached its place.
        /// what_todo=PEER_EVALUATION: the worksheets with another student's answers waiting for this
        /// user's points; id_assignment then names that student's answers.</summary>
        Reply RefreshForm4(Req r)
        {
            var u = store.User(r["iduser"]);
            var t = store.Theme(r["theme"].Trim());
            var list = new JsonArray();
            if (t != null)
            {
                if (r.Is("what_todo", "PEER_EVALUATION"))
                {
                    if (u != null)
                        foreach (var w in t.Worksheets)
                        {
                            var answerer = PeerCandidate(w, u);
                            if (answerer == null) continue;
                            var o = WorksheetJson(w, u, answerer.Id);
                            o["worksheet_activated"] = "true";
                            list.Add(o);
                        }
                }
                else
                    foreach (var w in t.Worksheets.Where(w => !IsAll(r) || w.IsGeocaching))
                        list.Add(WorksheetJson(w, u, u?.Id ?? 0));
            }
            return Reply.Json(new JsonObject { ["status"] = t == null ? "theme not found" : "Ok", ["worksheets"] = list });
        }

        /// <summary>id_assignment names a worksheet given to one user: id_worksheet * 1000 + id_user.</summary>
        static int Assignment(WorksheetRec w, int idUser) => w.IdWorksheet * 1000 + idUser;

        JsonObject WorksheetJson(WorksheetRec w, UserRec u, int assignedUser)
        {
            return new JsonObject
            {
                ["id_worksheet"] = S(w.IdWorksheet),
                ["worksheet_description"] = w.WorksheetDescription,
                ["difficulty"] = S(w.Difficulty),
                ["link"] = B(w.PdfLink),
                ["worksheet_activated"] = B(!w.IsGeocaching || (u != null && u.Activated.Contains(w.IdWorksheet))),
                ["id_assignment"] = S(Assignment(w, assignedUser)),
                ["average_rating"] = S(store.AverageRating(w)),
                ["latitude"] = w.IsGeocaching && w.Latitude.HasValue ? w.Latitude.Value.ToString("R", CultureInfo.InvariantCulture) : "",
                ["longitude"] = w.IsGeocaching && w.Longitude.HasValue ? w.Longitude.Value.ToString("R", CultureInfo.InvariantCulture) : "",
                ["radius"] = w.IsGeocaching ? S(w.Radius) : "",
                ["color"] = w.IsGeocaching ? w.Color : "",
            };
        }

        /// <summary>Answers of another student to a worksheet's peer-evaluable sub-questions that this
        /// evaluator may grade (no evaluator yet, or this one).</summary>
        IEnumerable<AnswerRec> PeerAnswers(WorksheetRec w, UserRec evaluator, int? idAnswerer = null)
        {
            var alineas = w.Questions.SelectMany(q => q.Alineas).Where(a => a.IsPeerEvaluable).Select(a => a.IdAlinea).ToHashSet();
            return store.Answers.Where(a => alineas.Contains(a.IdAlinea) && a.IdUser != evaluator.Id
                && (idAnswerer == null || a.IdUser == idAnswerer)
                && store.User(a.IdUser)?.IsStudent == true
                && (a.IdEvaluator == 0 || a.IdEvaluator == evaluator.Id));
        }

        /// <summary>The student whose answers to w wait longest for this evaluator: most answers not yet graded by them.</summary>
        UserRec PeerCandidate(WorksheetRec w, UserRec evaluator)
        {
            var best = PeerAnswers(w, evaluator).GroupBy(a => a.IdUser)
                .Select(g => new { id = g.Key, pending = g.Count(a => !(a.PeerEvaluated && a.IdEvaluator == evaluator.Id)) })
                .Where(x => x.pending > 0).OrderByDescending(x => x.pending).ThenBy(x => x.id).FirstOrDefault();
            return best == null ? null : store.User(best.id);
        }

        // ---- questions and their files ----

        /// <summary>The questions and sub-questions of a worksheet with this user's answers, points and
        /// progress counts. With what_todo=PEER_EVALUATION: only the sub-questions of the student named
        /// by id_assignment (id_user_answer) that this user evaluates; already_answered then means
        /// "already given points", and opening them makes this user their evaluator.</summary>
        Reply GetQuestions(Req r)
        {
            var w = store.Worksheet(r["idworksheet"].Trim());
            var u = store.User(r["iduser"]);
            if (w == null || u == null) return Status(w == null ? "worksheet not found" : "user not found", 404);
            bool peer = r.Is("what_todo", "PEER_EVALUATION");
            var answerer = u;
            if (peer)
            {
                int aid = r.Int("id_assignment", -1);
                answerer = aid / 1000 == w.IdWorksheet && aid % 1000 != u.Id ? store.User(aid % 1000) : null;
                answerer ??= PeerCandidate(w, u);
            }

            int total = 0, tutorials = 0, done = 0;
            var questions = new JsonArray();
            foreach (var q in w.Questions)
            {
                var alineas = new JsonArray();
                bool completed = true;
                foreach (var a in q.Alineas)
                {
                    var ans = answerer == null ? null : store.Answer(answerer.Id, a.IdAlinea);
                    bool answered;
                    if (peer)
                    {
                        if (!a.IsPeerEvaluable || ans == null || (ans.IdEvaluator != 0 && ans.IdEvaluator != u.Id)) continue;
                        ans.IdEvaluator = u.Id;
                        answered = ans.PeerEvaluated;
                    }
                    else answered = ans != null && !a.IsTutorial;
                    total++;
                    if (a.IsTutorial) tutorials++;
                    else if (answered) done++;
                    else completed = false;
                    alineas.Add(AlineaJson(a, ans, answered));
                }
                if (alineas.Count == 0 && peer) continue;
                questions.Add(new JsonObject
                {
                    ["id_question"] = S(q.IdQuestion),
                    ["string_number_of_question_in_worksheet"] = S(q.Number),
                    ["difficulty_level"] = S(w.Difficulty),
                    ["question_file_type"] = q.FileType,
                    ["question_completed"] = B(completed),
                    ["alineas"] = alineas,
                });
            }
            return Reply.Json(new JsonObject
            {
                ["status"] = "Ok",
                ["difficulty"] = S(w.Difficulty),
                ["id_user_answer"] = answerer == null ? "0" : S(answerer.Id),
                ["numeroTotalAlineas"] = S(total),
                ["numeroAlineasTutorial"] = S(tutorials),
                ["numeroAlineasResolvidas"] = S(done),
                ["questions"] = questions,
            });
        }

        static JsonObject AlineaJson(AlineaRec a, AnswerRec ans, bool answered)
        {
            bool open = !a.IsTutorial && !a.IsChoice;
            int files = ans == null ? 0 : a.IsChoice || ans.Data.Count == 0 ? 1 : ans.Data.Count;
            return new JsonObject
            {
                ["id_alinea"] = S(a.IdAlinea),
                ["number_alinea"] = a.Letter,
                ["alineaType"] = a.IsTutorial ? "tutorial" : "exercise",
                ["is_multiple_question"] = B(a.Kind == "choice"),
                ["is_true_false"] = B(a.Kind == "true_false"),
                ["what_type_open_answer"] = open ? a.Kind : "",
                ["number_points"] = S(a.Points),
                ["option_correct_answer"] = a.Correct,
                ["exist_instrunctions"] = B(a.Instructions != ""),
                ["instructions_file_type"] = a.Instructions,
                ["exist_concise_video"] = B(a.ConciseVideo),
                ["exist_detailed_video"] = B(a.DetailedVideo),
                ["already_answered"] = B(answered),
                ["number_images_resolution"] = S(files),
                ["auto_evaluation"] = ans?.SelfPoints?.ToString(CultureInfo.InvariantCulture) ?? "",
                ["peer_evaluation"] = ans?.PeerPoints?.ToString(CultureInfo.InvariantCulture) ?? "",
                ["id_user_evaluator"] = S(ans?.IdEvaluator ?? 0),
                ["peer_evaluated"] = B(ans?.PeerEvaluated ?? false),
            };
        }

        /// <summary>The question's file: a PNG or a one-page PDF, as its question_file_type says.</summary>
        Reply GetQuestionImage(Req r)
        {
            var q = store.Question(r["idquestion"].Trim());
            if (q == null) return Reply.Text("Empty", 404);
            string title = $"Question {q.Number} - {q.Worksheet.WorksheetDescription}";
            return q.FileType == "pdf" ? Reply.File(Files.Pdf(title), "application/pdf")
                                       : Reply.File(Files.Png(480, 360), "image/png");
        }

        /// <summary>whichfile=INSTRUCTIONS (PNG or PDF), CONCISE_VIDEO or DETAILED_VIDEO of a sub-question.</summary>
        Reply GetAlineaFile(Req r)
        {
            var a = store.Alinea(r["idalinea"].Trim());
            if (a == null) return Reply.Text("Empty", 404);
            string which = r["whichfile"].ToUpperInvariant();
            string title = $"Question {a.Question.Number}{a.Letter} - {a.Question.Worksheet.WorksheetDescription}";
            if (which == "INSTRUCTIONS")
            {
                if (a.Instructions == "pdf") return Reply.File(Files.Pdf("Instructions: " + title), "application/pdf");
                if (a.Instructions == "png") return Reply.File(Files.Png(480, 360), "image/png");
                return Reply.Text("Empty", 404);
            }
            if ((which == "CONCISE_VIDEO" && a.ConciseVideo) || (which == "DETAILED_VIDEO" && a.DetailedVideo))
                return Reply.File(Files.Video(), "video/mp4");
            return Reply.Text("Empty", 404);
        }

        Reply GetWorksheetPdfFile(Req r)
        {
            var w = store.Worksheet(r["id_worksheet"].Trim());
            if (w == null || !w.PdfLink) return Reply.Text("Empty", 404);
            return Reply.File(Files.Pdf("Worksheet: " + w.WorksheetDescription), "application/pdf");
        }

        /// <summary>The school's logo (PNG), or the text "Empty" when it has none.</summary>
        Reply GetImageSchool(Req r)
        {
            var s = store.School(r.Int("id_school", -1));
            if (s == null || !s.Logo) return Reply.Text("Empty");
            return Reply.File(Files.Png(256, 128), "image/png");
        }

        // ---- answers and points ----

        /// <summary>Stores a user's answer to a sub-question, replacing an earlier one: what_todo=MULTIPLECHOICE
        /// with multiplechoicevalue; what_type_open_answer=WRITE with text_answer (kept as sent, that is
        /// URL-escaped); otherwise the files imageAnswer, imageAnswer_p2 ... (photos, a file, a WAV).</summary>
        Reply UploadProblemResolution(Req r)
        {
            var u = store.User(r["iduser"]);
            var a = store.Alinea(r["idalinea"].Trim());
            if (u == null || a == null || a.IsTutorial) return WrongParameters();
            var ans = new AnswerRec { IdUser = u.Id, IdAlinea = a.IdAlinea };
            if (r.Is("what_todo", "MULTIPLECHOICE"))
            {
                ans.Choice = r["multiplechoicevalue"].Trim();
                if (ans.Choice == "") return Status("no choice", 400);
            }
            else if (r.Is("what_type_open_answer", "WRITE"))
            {
                ans.Text = r["text_answer"];
                if (ans.Text.Trim() == "") return Status("empty answer", 400);
            }
            else
            {
                int parts = r.Int("problem_resolution_part_count", 1);
                for (int i = 1; i <= parts; i++)
                    if (r.Files.TryGetValue(i == 1 ? "imageAnswer" : "imageAnswer_p" + i, out var data) && data.Length > 0)
                        ans.Data.Add(new StoredFile(data));
                if (ans.Data.Count == 0) return Status("no file", 400);
            }
            store.Answers.RemoveAll(x => x.IdUser == u.Id && x.IdAlinea == a.IdAlinea);
            store.Answers.Add(ans);
            return Status("Ok");
        }

        /// <summary>A stored answer: the chosen option as text (MULTIPLECHOICE), the written text, or the
        /// file (image_number picks one of several photos). "Empty" with 404 when there is none.</summary>
        Reply GetResolutionImage(Req r)
        {
            var u = store.User(r["iduser"]);
            var a = store.Alinea(r["idalinea"].Trim());
            var ans = u == null || a == null ? null : store.Answer(u.Id, a.IdAlinea);
            if (ans == null) return Reply.Text("Empty", 404);
            if (ans.Choice != "") return Reply.Text(ans.Choice);
            if (ans.Data.Count == 0) return Reply.Text(ans.Text);
            int n = r.Int("image_number", 1);
            if (n < 1 || n > ans.Data.Count) return Reply.Text("Empty", 404);
            return Reply.File(ans.Data[n - 1].Data, ans.Data[n - 1].ContentType);
        }

        /// <summary>SELF_EVALUATION: the author's own points (for a choice the server scores the stored choice);
        /// PEER_EVALUATION: another student's points, which then count for the author. Points are capped at
        /// the sub-question's. Answers {"status":"Ok","points": the evaluating user's new total}.</summary>
        Reply UploadEvaluationPoints(Req r)
        {
            var author = store.User(r["iduseranswer"]);
            var evaluator = store.User(r["iduserevaluator"]);
            var a = store.Alinea(r["idalinea"].Trim());
            int points = r.Int("points", -1);
            if (author == null || evaluator == null || a == null || points < 0) return WrongParameters();
            var ans = store.Answer(author.Id, a.IdAlinea);
            if (ans == null) return Status("no answer to evaluate", 404);
            points = Math.Min(points, a.Points);
            if (r.Is("what_todo", "PEER_EVALUATION"))
            {
                if (author.Id == evaluator.Id) return Status("cannot evaluate own answer", 400);
                if (ans.IdEvaluator != 0 && ans.IdEvaluator != evaluator.Id) return Status("evaluated by another user", 409);
                ans.IdEvaluator = evaluator.Id;
                ans.PeerPoints = points;
                ans.PeerEvaluated = true;
            }
            else
            {
                if (author.Id != evaluator.Id) return WrongParameters();
                if (a.IsChoice) points = string.Equals(ans.Choice, a.Correct, StringComparison.OrdinalIgnoreCase) ? a.Points : 0;
                ans.SelfPoints = points;
            }
            return Reply.Json(new JsonObject { ["status"] = "Ok", ["points"] = S(store.Total(evaluator)) });
        }

        /// <summary>Top ten students by total points: of id_school, of code_country, of the world, and of the
        /// competition of year id_subject (points from that year's worksheets; empty when the year has none).</summary>
        Reply GetClassifications(Req r)
        {
            var students = store.Users.Where(u => u.IsStudent).ToList();
            var year = store.Year(r["id_subject"].Trim());
            var overall = students.ToDictionary(u => u, u => store.Total(u));
            JsonArray Rank(IEnumerable<UserRec> users, Func<UserRec, int> total) =>
                JArr(users.Select(u => new { u, total = total(u) })
                    .OrderByDescending(x => x.total).ThenBy(x => x.u.Nickname, StringComparer.Ordinal).Take(10)
                    .Select(x => (JsonNode)new JsonObject { ["nickname"] = x.u.Nickname, ["total_points"] = S(x.total) }));
            string country = r["code_country"].Trim();
            int school = r.Int("id_school", -1);
            return Reply.Json(new JsonObject
            {
                ["status"] = "Ok",
                ["school_classifications"] = Rank(students.Where(u => u.IdSchool == school), u => overall[u]),
                ["country_classifications"] = Rank(students.Where(u => string.Equals(store.School(u.IdSchool)?.CodeCountry, country, StringComparison.OrdinalIgnoreCase)), u => overall[u]),
                ["global_classifications"] = Rank(students, u => overall[u]),
                ["competition_classifications"] = year == null || year.Competition == ""
                    ? new JsonArray()
                    : Rank(students.Where(u => store.YearsOf(u).Any(x => x.year == year)), u => store.Total(u, year)),
            });
        }

        // ---- ratings and chat ----

        Reply UploadWorksheetRating(Req r)
        {
            var w = store.Worksheet(r["id_worksheet"].Trim());
            var u = store.User(r["id_user"]);
            int rating = r.Int("rating", 0);
            if (w == null || u == null || rating < 1 || rating > 5) return WrongParameters();
            var now = DateTime.Now;
            store.Ratings.Add(new RatingRec
            {
                IdWorksheet = w.IdWorksheet, IdUser = u.Id, Rating = rating, Comment = r["comment"].Trim(),
                Date = r.Has("date") ? r["date"] : now.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture),
                Time = r.Has("time") ? r["time"] : now.ToString("HH:mm:ss", CultureInfo.InvariantCulture),
            });
            return Status("Ok");
        }

        /// <summary>Items initial..final (1-based, both included) of a newest-first list.</summary>
        static IEnumerable<T> Page<T>(IEnumerable<T> newestFirst, Req r)
        {
            int first = Math.Max(1, r.Int("initial", 1));
            int last = r.Int("final", first + 9);
            return newestFirst.Skip(first - 1).Take(Math.Max(0, last - first + 1));
        }

        /// <summary>The ratings and comments of a worksheet, newest first, items initial..final.</summary>
        Reply ShowWorksheetRatings(Req r)
        {
            var w = store.Worksheet(r["id_worksheet"].Trim());
            if (w == null) return Status("worksheet not found", 404);
            var list = store.Ratings.Where(x => x.IdWorksheet == w.IdWorksheet).Reverse();
            return Reply.Json(new JsonObject
            {
                ["status"] = "Ok",
                ["user_comments"] = JArr(Page(list, r).Select(x => (JsonNode)new JsonObject
                {
                    ["date_stamp"] = x.Date, ["time_stamp"] = x.Time, ["user_comment"] = x.Comment,
                    ["nickname"] = store.User(x.IdUser)?.Nickname ?? "", ["rating"] = S(x.Rating),
                })),
            });
        }

        static readonly string[] Chats = { "PRIVATE", "TEACHER", "SCHOOL", "COUNTRY" };

        /// <summary>A chat message. which_chat: PRIVATE (the student and the teacher of their class group,
        /// id_teacher_group), TEACHER (the whole class group id_group), SCHOOL (id_school) or COUNTRY (code_country).</summary>
        Reply UploadChat(Req r)
        {
            var u = store.User(r["id_user"]);
            string which = r["which_chat"].ToUpperInvariant();
            if (u == null || !Chats.Contains(which) || r["msg"].Trim() == "") return WrongParameters();
            var now = DateTime.Now;
            var c = new ChatRec
            {
                WhichChat = which, Msg = r["msg"], IdUser = u.Id,
                IdTo = which == "PRIVATE" ? r.Int("id_teacher_group") : 0,
                IdGroup = r.Int("id_group"),
                IdSchool = r.Has("id_school") ? r.Int("id_school") : u.IdSchool,
                CodeCountry = r.Has("code_country") ? r["code_country"] : store.School(u.IdSchool)?.CodeCountry ?? "",
                Date = r.Has("date") ? r["date"] : now.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture),
                Time = r.Has("time") ? r["time"] : now.ToString("HH:mm:ss", CultureInfo.InvariantCulture),
            };
            store.Chats.Add(c);
            return Status("Ok");
        }

        /// <summary>Messages of one chat, newest first, items initial..final. "nickname" is the sender's
        /// first_last_name, the name the chat script compares with its own to tell its messages apart.</summary>
        Reply GetChat(Req r)
        {
            int user = r.Int("id_user", -1), group = r.Int("id_group"), teacher = r.Int("id_teacher_group"), school = r.Int("id_school", -1);
            string which = r["which_chat"].ToUpperInvariant(), country = r["code_country"];
            if (!Chats.Contains(which)) return WrongParameters();
            var list = store.Chats.Where(c => c.WhichChat == which && which switch
            {
                "PRIVATE" => group != 0 && c.IdGroup == group && ((c.IdUser == user && c.IdTo == teacher) || (c.IdUser == teacher && c.IdTo == user)),
                "TEACHER" => group != 0 && c.IdGroup == group,
                "SCHOOL" => c.IdSchool == school,
                _ => string.Equals(c.CodeCountry, country, StringComparison.OrdinalIgnoreCase),
            }).Reverse();
            return Reply.Json(new JsonObject
            {
                ["status"] = "Ok",
                ["chats"] = JArr(Page(list, r).Select(c => (JsonNode)new JsonObject
                {
                    ["date"] = c.Date, ["time"] = c.Time, ["mensagem"] = c.Msg,
                    ["nickname"] = store.User(c.IdUser)?.Name ?? "",
                })),
            });
        }

        // ---- geocaching ----

        /// <summary>The user's geocaching radius in metres (1 to maximum_radius).</summary>
        Reply UploadRadius(Req r)
        {
            var u = store.User(r["id_user"]);
            int radius = r.Int("radius", -1);
            if (u == null || radius < 1) return WrongParameters();
            u.Radius = Math.Min(radius, store.Config.MaximumRadius);
            return Status("Ok");
        }

        /// <summary>The user reached a geocaching worksheet's place: it is unblocked for them from now on.</summary>
        Reply UploadWorksheetActivated(Req r)
        {
            var u = store.User(r["id_user"]);
            var w = store.Worksheet(r["id_worksheet"].Trim());
            if (u == null || w == null) return WrongParameters();
            if (!u.Activated.Contains(w.IdWorksheet)) u.Activated.Add(w.IdWorksheet);
            return Status("Ok");
        }
    }
}
