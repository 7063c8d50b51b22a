// Stand-in of the app's web server and of the outside services: the state it keeps in memory
// (loaded from seed.json beside the program) and the small placeholder files it serves
// (PNG, PDF, WAV and video bytes are made here in code, so no binary files are needed).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using SkiaSharp;

namespace Server
{
    public class Config
    {
        public string ChatUpdateTime = "10";
        public string NumberImagesCash = "20";
        public int MaximumRadius = 100;
        public int DefaultRadius = 25;
        public string MaxFileSizeUploadVideos = "10";
        public IpLocation IpLocation = new IpLocation();
    }

    public class IpLocation { public double Lat, Lon; }

    public class PlaceRec { public string FormattedAddress = ""; public double Lat, Lng; }

    public class LangRec
    {
        public string Language = "", TimeStamp = "", Policy = "";
        public Dictionary<string, string> Labels = new Dictionary<string, string>();
    }

    public class CountryRec { public string Id = "", Country = ""; public bool AddSchools; }

    public class SchoolRec { public int IdSchool; public string SchoolName = "", CodeCountry = ""; public bool Logo; }

    public class YearRec
    {
        public int IdYear;
        public string IdSubject = "MATH", YearDescription = "", Competition = "";
        public bool PeerEvaluation, VoteForFavorites;
        public int MultiplePhotos = 1, OptionsMultipleChoice = 4;
        public List<ChapterRec> Chapters = new List<ChapterRec>();
    }

    public class ChapterRec
    {
        public int IdChapter; public string ChapterDescription = "";
        public List<ThemeRec> Themes = new List<ThemeRec>();
        [JsonIgnore] public YearRec Year;
    }

    public class ThemeRec
    {
        public int IdTheme; public string ThemeDescription = "";
        public List<WorksheetRec> Worksheets = new List<WorksheetRec>();
        [JsonIgnore] public ChapterRec Chapter;
    }

    public class WorksheetRec
    {
        public int IdWorksheet, Difficulty;
        public string WorksheetDescription = "", Color = "";
        public bool PdfLink;
        public double? Latitude, Longitude;
        public int Radius;
        public List<QuestionRec> Questions = new List<QuestionRec>();
        [JsonIgnore] public ThemeRec Theme;
        [JsonIgnore] public bool IsGeocaching => Difficulty == Store.DiffGeocaching;
    }

    public class QuestionRec
    {
        public int IdQuestion; public string FileType = "png";
        public List<AlineaRec> Alineas = new List<AlineaRec>();
        [JsonIgnore] public WorksheetRec Worksheet;
        [JsonIgnore] public int Number;
    }

    /// <summary>A sub-question. Kind: tutorial, choice, true_false, WRITE, UPLOAD_FILE, TAKE_PHOTO or RECORD_SOUND.</summary>
    public class AlineaRec
    {
        public int IdAlinea, Points;
        public string Kind = "", Correct = "", Instructions = "";
        public bool ConciseVideo, DetailedVideo;
        [JsonIgnore] public QuestionRec Question;
        [JsonIgnore] public string Letter;
        [JsonIgnore] public bool IsTutorial => Kind == "tutorial";
        [JsonIgnore] public bool IsChoice => Kind == "choice" || Kind == "true_false";
        /// <summary>Open answers that another student can evaluate with points.</summary>
        [JsonIgnore] public bool IsPeerEvaluable => !IsTutorial && !IsChoice && Points > 0 && Instructions != "";
    }

    /// <summary>Kind SUBJECT: listed by get_groupcodes, joins a year without a teacher's group.
    /// Kind GROUP: typed by the student, joins a teacher's class group (chat with the teacher).</summary>
    public class GroupCodeRec
    {
        public string GroupCode = "", Kind = "SUBJECT", CodeCountry = "", GroupDescription = "", GroupName = "";
        public int IdYear, IdGroup, IdTeacher;
    }

    public class UserRec
    {
        public int Id, IdSchool, Radius, MultiplePhotos = 1;
        public string Email = "", Password = "", Name = "", Nickname = "", Language = "English", CodeValidateEmail = "";
        public bool IsStudent = true, Validated, Policy, Exams = true, Geocaching = true, RevisionWorksheet = true, PdfFile = true;
        public List<string> GroupCodes = new List<string>();
        public List<int> Activated = new List<int>();
    }

    public class StoredFile
    {
        public byte[] Data; public string ContentType;
        public StoredFile(byte[] data) { Data = data; ContentType = Files.Sniff(data); }
    }

    public class AnswerRec
    {
        public int IdUser, IdAlinea, IdEvaluator;
        public string Choice = "", Text = "";
        /// <summary>In the seed: kinds of placeholder files (png, pdf, wav) to make.</summary>
        public List<string> Files = new List<string>();
        public int? SelfPoints, PeerPoints;
        public bool PeerEvaluated;
        [JsonIgnore] public List<StoredFile> Data = new List<StoredFile>();
        /// <summary>The points this answer gives its author: the peer's once a peer evaluated it, else the author's own.</summary>
        [JsonIgnore] public int Score => PeerEvaluated && PeerPoints.HasValue ? PeerPoints.Value : SelfPoints ?? 0;
    }

    public class RatingRec
    {
        public int IdWorksheet, IdUser, Rating;
        public string Comment = "", Date = "", Time = "";
    }

    public class ChatRec
    {
        public string WhichChat = "", Msg = "", Date = "", Time = "", CodeCountry = "";
        public int IdUser, IdTo, IdGroup, IdSchool;
    }

    /// <summary>The whole state: what seed.json holds, plus what the app sends while the server runs.
    ///
    /// Seed users (e-mail / password, id):
    ///   ana@example.com   / ana123    1  student, validated, policy accepted, class 7A (year 1, chat) + subject year 2
    ///   bruno@example.com / bruno123  2  student in class 7A with answers to worksheet 1 (to evaluate) and
    ///                                    worksheet 6 unlocked; he evaluated Ana's worksheet 2
    ///   carla@example.com / carla123  3  teacher of classes 7A (code 7A-MATH) and 8B (code 8B-MATH)
    ///   diana@example.com / diana123  4  e-mail not validated, validation code K7Q2XZ
    ///   eva@example.com   / eva123    5  validated, privacy policy not accepted
    ///   gary@example.com  / gary123   6  United Kingdom, in no subject or group yet, school without a logo
    /// Subject codes (get_groupcodes): MAT7-PT, MAT8-PT, MAT7-GB, MAT8-GB; class group codes: 7A-MATH, 8B-MATH.
    /// New users get ids from 7 and a random validation code, written to the Mail writer.</summary>
    public class Store
    {
        public const int DiffGeocaching = 5;

        public Config Config = new Config();
        public List<PlaceRec> Places = new List<PlaceRec>();
        public List<LangRec> Languages = new List<LangRec>();
        public List<CountryRec> Countries = new List<CountryRec>();
        public List<SchoolRec> Schools = new List<SchoolRec>();
        public List<YearRec> Years = new List<YearRec>();
        public List<GroupCodeRec> GroupCodes = new List<GroupCodeRec>();
        public List<UserRec> Users = new List<UserRec>();
        public List<AnswerRec> Answers = new List<AnswerRec>();
        public List<RatingRec> Ratings = new List<RatingRec>();
        public List<ChatRec> Chats = new List<ChatRec>();

        [JsonIgnore] public List<ChapterRec> AllChapters = new List<ChapterRec>();
        [JsonIgnore] public List<ThemeRec> AllThemes = new List<ThemeRec>();
        [JsonIgnore] public List<WorksheetRec> AllWorksheets = new List<WorksheetRec>();
        [JsonIgnore] public List<QuestionRec> AllQuestions = new List<QuestionRec>();
        [JsonIgnore] public List<AlineaRec> AllAlineas = new List<AlineaRec>();

        static readonly JsonSerializerOptions SeedOptions = new JsonSerializerOptions
        {
            IncludeFields = true,
            PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower,
            ReadCommentHandling = JsonCommentHandling.Skip,
            AllowTrailingCommas = true,
        };

        public static Store Load(string path)
        {
            var store = JsonSerializer.Deserialize<Store>(File.ReadAllText(path), SeedOptions);
            store.Link();
            foreach (var a in store.Answers)
                foreach (var kind in a.Files)
                    a.Data.Add(new StoredFile(Files.Placeholder(kind, "Answer of user " + a.IdUser + " to sub-question " + a.IdAlinea)));
            return store;
        }

        /// <summary>Sets the parent links and the flat lists, and numbers questions and sub-questions.</summary>
        void Link()
        {
            foreach (var y in Years)
                foreach (var c in y.Chapters)
                {
                    c.Year = y; AllChapters.Add(c);
                    foreach (var t in c.Themes)
                    {
                        t.Chapter = c; AllThemes.Add(t);
                        foreach (var w in t.Worksheets)
                        {
                            w.Theme = t; AllWorksheets.Add(w);
                            int n = 0;
                            foreach (var q in w.Questions)
                            {
                                q.Worksheet = w; q.Number = ++n; AllQuestions.Add(q);
                                int k = 0;
                                foreach (var a in q.Alineas) { a.Question = q; a.Letter = ((char)('a' + k++)).ToString(); AllAlineas.Add(a); }
                            }
                        }
                    }
                }
        }

        public UserRec User(int id) => Users.FirstOrDefault(u => u.Id == id);
        public UserRec User(string id) => Users.FirstOrDefault(u => u.Id.ToString(CultureInfo.InvariantCulture) == (id ?? "").Trim());
        public UserRec UserByEmail(string email) => Users.FirstOrDefault(u => string.Equals(u.Email, (email ?? "").Trim(), StringComparison.OrdinalIgnoreCase));
        public SchoolRec School(int id) => Schools.FirstOrDefault(s => s.IdSchool == id);
        public CountryRec Country(string id) => Countries.FirstOrDefault(c => string.Equals(c.Id, id, StringComparison.OrdinalIgnoreCase));
        public YearRec Year(int id) => Years.FirstOrDefault(y => y.IdYear == id);
        public YearRec Year(string id) => Years.FirstOrDefault(y => y.IdYear.ToString(CultureInfo.InvariantCulture) == id);
        public ChapterRec Chapter(string id) => AllChapters.FirstOrDefault(c => c.IdChapter.ToString(CultureInfo.InvariantCulture) == id);
        public ThemeRec Theme(string id) => AllThemes.FirstOrDefault(t => t.IdTheme.ToString(CultureInfo.InvariantCulture) == id);
        public WorksheetRec Worksheet(string id) => AllWorksheets.FirstOrDefault(w => w.IdWorksheet.ToString(CultureInfo.InvariantCulture) == id);
        public QuestionRec Question(string id) => AllQuestions.FirstOrDefault(q => q.IdQuestion.ToString(CultureInfo.InvariantCulture) == id);
        public AlineaRec Alinea(int id) => AllAlineas.FirstOrDefault(a => a.IdAlinea == id);
        public AlineaRec Alinea(string id) => AllAlineas.FirstOrDefault(a => a.IdAlinea.ToString(CultureInfo.InvariantCulture) == id);
        public GroupCodeRec GroupCode(string code) => GroupCodes.FirstOrDefault(g => string.Equals(g.GroupCode, (code ?? "").Trim(), StringComparison.OrdinalIgnoreCase));
        public AnswerRec Answer(int idUser, int idAlinea) => Answers.FirstOrDefault(a => a.IdUser == idUser && a.IdAlinea == idAlinea);

        /// <summary>The language of that name, else the first one (English) as the fallback.</summary>
        public LangRec Lang(string name) =>
            Languages.FirstOrDefault(l => string.Equals(l.Language, (name ?? "").Trim(), StringComparison.OrdinalIgnoreCase)) ?? Languages[0];

        /// <summary>The years a user takes part in, each with the code that brought it in (a class group
        /// wins over a plain subject code); a teacher also has the years of the groups they teach.</summary>
        public List<(YearRec year, GroupCodeRec code)> YearsOf(UserRec u)
        {
            var codes = u.GroupCodes.Select(GroupCode).Where(g => g != null)
                .Concat(GroupCodes.Where(g => g.Kind == "GROUP" && g.IdTeacher == u.Id));
            var result = new List<(YearRec, GroupCodeRec)>();
            foreach (var g in codes)
            {
                var y = Year(g.IdYear);
                if (y == null) continue;
                int i = result.FindIndex(r => r.Item1 == y);
                if (i < 0) result.Add((y, g));
                else if (result[i].Item2.Kind != "GROUP" && g.Kind == "GROUP") result[i] = (y, g);
            }
            return result;
        }

        /// <summary>Total points: each own answer's score, plus one point for each peer evaluation given;
        /// with a year, only what belongs to that year's worksheets counts (the competition).</summary>
        public int Total(UserRec u, YearRec year = null)
        {
            bool InYear(AnswerRec a) => year == null || Alinea(a.IdAlinea)?.Question.Worksheet.Theme.Chapter.Year == year;
            return Answers.Where(a => a.IdUser == u.Id && InYear(a)).Sum(a => a.Score)
                 + Answers.Count(a => a.IdEvaluator == u.Id && a.PeerEvaluated && InYear(a));
        }

        public double AverageRating(WorksheetRec w)
        {
            var r = Ratings.Where(x => x.IdWorksheet == w.IdWorksheet).ToList();
            return r.Count == 0 ? 0 : Math.Round(r.Average(x => x.Rating), 1);
        }
    }

    /// <summary>Placeholder files made in code.</summary>
    public static class Files
    {
        public static byte[] Placeholder(string kind, string title)
        {
            switch (kind)
            {
                case "pdf": return Pdf(title);
                case "wav": return Wav(1);
                default: return Png(320, 240);
            }
        }

        public static string Sniff(byte[] d)
        {
            if (d.Length >= 8 && d[0] == 0x89 && d[1] == (byte)'P' && d[2] == (byte)'N' && d[3] == (byte)'G') return "image/png";
            if (d.Length >= 3 && d[0] == 0xFF && d[1] == 0xD8) return "image/jpeg";
            if (d.Length >= 4 && Encoding.ASCII.GetString(d, 0, 4) == "%PDF") return "application/pdf";
            if (d.Length >= 12 && Encoding.ASCII.GetString(d, 0, 4) == "RIFF" && Encoding.ASCII.GetString(d, 8, 4) == "WAVE") return "audio/wav";
            if (d.Length >= 8 && Encoding.ASCII.GetString(d, 4, 4) == "ftyp") return "video/mp4";
            return "application/octet-stream";
        }

        /// <summary>A blank PNG of that size.</summary>
        public static byte[] Png(int w, int h)
        {
            using var bitmap = new SKBitmap(w, h);
            bitmap.Erase(SKColors.LightGray);
            return bitmap.Encode(SKEncodedImageFormat.Png, 100).ToArray();
        }

        /// <summary>A one-page PDF showing one line of text, with a correct cross-reference table.</summary>
        public static byte[] Pdf(string text)
        {
            string safe = new string(text.Select(ch => ch < 32 || ch > 126 ? '?' : ch).ToArray())
                .Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
            string content = "BT /F1 18 Tf 40 780 Td (" + safe + ") Tj ET";
            var objects = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
                "<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
            };
            var sb = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(sb.Length);
                sb.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            int xref = sb.Length;
            sb.Append("xref\n0 ").Append(objects.Length + 1).Append("\n0000000000 65535 f \n");
            foreach (var o in offsets) sb.Append(o.ToString("D10", CultureInfo.InvariantCulture)).Append(" 00000 n \n");
            sb.Append("trailer\n<< /Size ").Append(objects.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            return Encoding.ASCII.GetBytes(sb.ToString());
        }

        /// <summary>Silence: 8 kHz, 16-bit mono WAV of the given length.</summary>
        public static byte[] Wav(double seconds)
        {
            int samples = (int)(8000 * seconds), dataLen = samples * 2;
            var ms = new MemoryStream();
            var bw = new BinaryWriter(ms);
            bw.Write(Encoding.ASCII.GetBytes("RIFF")); bw.Write(36 + dataLen); bw.Write(Encoding.ASCII.GetBytes("WAVE"));
            bw.Write(Encoding.ASCII.GetBytes("fmt ")); bw.Write(16); bw.Write((short)1); bw.Write((short)1);
            bw.Write(8000); bw.Write(16000); bw.Write((short)2); bw.Write((short)16);
            bw.Write(Encoding.ASCII.GetBytes("data")); bw.Write(dataLen); bw.Write(new byte[dataLen]);
            return ms.ToArray();
        }

        /// <summary>A video placeholder: an MP4 file-type box followed by an empty free box (no frames).</summary>
        public static byte[] Video() => Encoding.ASCII.GetBytes("\0\0\0\u001Cftypisom\0\0\u0002\0isomiso2mp41\0\0\0\bfree");
    }
}
