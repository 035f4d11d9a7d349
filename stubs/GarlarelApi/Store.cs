// Stands in for the backend API: the in-memory store, its made-up content and its rules.
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using Garlarel.SDK.Models;

public class User
{
    public string Id, Email, Hash, Salt, Provider;
    public bool IsAnonymous;
    public PlatformOrigin Platform;
    public int CategoryId, PlanId;
    public DateTime PremiumEnd;
    public Dictionary<int, (string Transaction, DateTime Date)> Purchases = new();
}

public class Series
{
    public User U;
    public SimulatorDto Dto;
    public Dictionary<int, AnswerLogDto> Answers = new();
    public DateTime Start = DateTime.Now;
    public DateTime? End;
}

public class Store
{
    public List<LicenceCategoryDto> Licences = new()
    {
        new() { Id = 1, Number = 1, Title = "Permis Cyclomoteur", Description = "La catégorie AM comprend plus de 700 questions réparties dans 13 chapitres avec théorie.", NbrQuestions = 40, NbrToSucceed = 31, PictureUrl = "permis_am.png" },
        new() { Id = 2, Number = 2, Title = "Permis Voiture", Description = "La catégorie B comprend plus de 1100 questions réparties dans 18 chapitres avec théorie.", NbrQuestions = 50, NbrToSucceed = 41, PictureUrl = "permis_b.png" },
        new() { Id = 3, Number = 3, Title = "Permis Moto", Description = "La catégorie A, A1, A2 comprend plus de 850 questions réparties dans 16 chapitres avec théorie.", NbrQuestions = 50, NbrToSucceed = 41, PictureUrl = "permis_a.png" }
    };
    public List<PaymentPlanDto> Plans = new()
    {
        new() { Id = 29, Name = "BASIC", NbrOfDays = 1, Price = 4.99m },
        new() { Id = 32, Name = "GOLD", NbrOfDays = 30, Price = 29.99m },
        new() { Id = 33, Name = "ÉTUDIANTS", NbrOfDays = 90, Price = 39.99m },
        new() { Id = 36, Name = "ULTIMATE", NbrOfDays = 60, Price = 49.99m },
        new() { Id = 39, Name = "DIAMOND", NbrOfDays = 365, Price = 59.99m }
    };
    public List<ChapterDto> Chapters = new();
    public List<QuestionDto> Questions = new();
    public List<TrafficSignsDto> Signs;
    public List<User> Users = new();
    public Dictionary<string, User> Tokens = new();
    public List<(User U, BookmarksDto B)> Bookmarks = new();
    public List<(User U, SimulatorLogDto L)> Logs = new();
    public List<Series> Series = new();
    public Dictionary<string, UserBotProfileDto> Bots = new();

    static readonly string[] Topics = { "La voie publique", "Les usagers et les conducteurs", "La vitesse", "Le croisement et le dépassement", "Les priorités", "Les signaux lumineux", "L'arrêt et le stationnement", "Les autoroutes" };
    static readonly string[] Vehicles = { "une voiture", "un cyclomoteur", "une moto", "une camionnette", "un tracteur agricole", "un quadricycle" };
    static readonly string[] Places = { "en agglomération", "hors agglomération", "sur autoroute", "en zone 30", "sur une route pour automobiles" };
    static readonly int[] Speeds = { 50, 90, 120, 30, 70 };
    static readonly string[] Crossings = { "en T", "en croix", "à sens giratoire", "avec un signal « cédez le passage »", "avec un signal stop", "aux feux éteints" };
    static readonly string[] Users_ = { "le cycliste venant de droite", "la voiture venant de gauche", "le bus qui quitte son arrêt", "le tram", "le piéton qui traverse", "le camion venant d'en face" };
    static readonly string[] Levels = { "En attente", "À travailler", "À vérifier", "Maîtrisé" };

    public Store()
    {
        foreach (var l in Licences)
            for (int k = 1, i = 0; k <= (l.Id == 2 ? 8 : l.Id == 3 ? 7 : 6); k++)
            {
                var c = new ChapterDto { Id = l.Id * 100 + k, Number = k, Title = Topics[k - 1], Picture = $"~/pictures/c{l.Id * 100 + k}.png", ExamId = l.Id, IsLimited = k > 3, Licence = l };
                Chapters.Add(c);
                for (int j = 1; j <= 15; j++, i++) Add(c.Id, j, Make(i), i % 4 == 3 || i % 6 == 5);
            }
        for (int i = 0; i < 12; i++)
        {
            string x = Crossings[i % 6], a = Users_[i % 6], b = Users_[(i + 1 + i / 6) % 6];
            Add(73, i + 1, ($"Au carrefour {x}, qui passe en premier : {a} ou {b} ?", new[] { Cap(a), Cap(b), "Les deux en même temps" }, 0, $"Au carrefour {x}, {a} passe avant {b}."), i % 2 == 0);
        }
        Signs = new[] { ("A1a", "Virage dangereux à gauche"), ("A7", "Rétrécissement de la chaussée"), ("B1", "Cédez le passage"), ("B5", "Arrêt obligatoire"), ("B9", "Route prioritaire"), ("C1", "Sens interdit"), ("C3", "Accès interdit"), ("C43", "Limitation de vitesse"), ("D1", "Direction obligatoire"), ("E1", "Stationnement interdit"), ("E3", "Arrêt et stationnement interdits"), ("F1", "Début d'agglomération") }
            .Select((s, k) => new TrafficSignsDto { Id = k + 1, Code = s.Item1, Title = s.Item2, PictureUrl = $"~/pictures/s{k + 1}.png" }).ToList();
    }

    static string Cap(string s) => char.ToUpper(s[0]) + s[1..];

    static (string T, string[] A, int R, string I) Make(int i)
    {
        string v = Vehicles[i / 4 % 6], p = Places[i / 24 % 5];
        int kmh = Speeds[i / 24 % 5];
        return (i % 4) switch
        {
            0 => ($"Quelle est la vitesse maximale autorisée pour {v} {p} ?", new[] { $"{kmh} km/h", $"{kmh + 20} km/h", $"{kmh - 10} km/h" }, 0, $"Pour {v} {p}, la vitesse maximale est de {kmh} km/h."),
            1 => ($"Est-il permis de garer {v} sur le trottoir {p} ?", new[] { "Oui", "Non", "Seulement la nuit" }, 1, $"Garer {v} sur le trottoir {p} est interdit, sauf signalisation contraire."),
            2 => ($"À quelle distance minimale d'un passage pour piétons peut-on arrêter {v} {p} ?", new[] { "3 mètres", "5 mètres", "10 mètres" }, 1, $"{Cap(p)}, on n'arrête pas {v} à moins de 5 mètres d'un passage pour piétons."),
            _ => ($"À un carrefour sans signalisation {p}, faut-il céder le passage aux usagers venant de droite avec {v} ?", new[] { "Oui", "Non", "Seulement aux piétons" }, 0, $"Sans signalisation, {v} cède le passage aux usagers venant de droite, même {p}.")
        };
    }

    void Add(int chapter, int number, (string T, string[] A, int R, string I) d, bool serious)
    {
        int id = Questions.Count + 1, rot = id % 3;
        Questions.Add(new QuestionDto
        {
            Id = id, Number = number, Title = d.T, AnswerInfo = d.I, PictureUrl = $"~/pictures/q{id}.png", PictureUrlFull = $"~/pictures/q{id}.png",
            ChapterID = chapter, QuestionChapterId = chapter, IsSeriousFault = serious,
            Answers = Enumerable.Range(0, 3).Select(k => new AnswerDto { Id = id * 10 + k, QuestionId = id, Entitled = d.A[(k + rot) % 3], IsRight = (k + rot) % 3 == d.R }).ToList()
        });
    }

    public LicenceCategoryDto Licence(int id) => Licences.FirstOrDefault(l => l.Id == id);
    public List<QuestionDto> LicenceQuestions(int id) => Questions.Where(q => Chapters.Any(c => c.Id == q.ChapterID && c.ExamId == id)).ToList();
    public static IEnumerable<T> Shuffle<T>(IEnumerable<T> x, Random r = null) => x.OrderBy(_ => (r ?? Random.Shared).Next());

    // Users, passwords (PBKDF2 with a salt each) and bearer tokens.
    static string Hash(string pw, string salt) => Convert.ToBase64String(Rfc2898DeriveBytes.Pbkdf2(pw ?? "", Convert.FromBase64String(salt), 10000, HashAlgorithmName.SHA256, 32));
    public User Find(string email) => Users.FirstOrDefault(u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase));
    public bool Checks(User u, string pw) => u?.Hash != null && u.Hash == Hash(pw, u.Salt);
    public void SetPassword(User u, string pw) { u.Salt = Convert.ToBase64String(RandomNumberGenerator.GetBytes(16)); u.Hash = Hash(pw, u.Salt); }
    public User AddUser(string email, string pw, bool anonymous, string provider, PlatformOrigin platform)
    {
        var u = new User { Id = Guid.NewGuid().ToString(), Email = email, IsAnonymous = anonymous, Provider = provider, Platform = platform };
        if (pw != null) SetPassword(u, pw);
        Users.Add(u);
        return u;
    }
    public string NewToken(User u) { var t = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)); Tokens[t] = u; return t; }
    public static string Invalid(string email, string pw, string confirm) =>
        email?.Contains('@') != true ? "L'adresse e-mail n'est pas valide." : (pw?.Length ?? 0) < 6 ? "Le mot de passe doit contenir au moins 6 caractères." : pw != confirm ? "Les mots de passe ne correspondent pas." : null;

    public UserProfile Profile(User u)
    {
        bool premium = u.PremiumEnd > DateTime.Now;
        return new UserProfile
        {
            UserId = u.Id, Email = u.Email, HasRegistered = !u.IsAnonymous, IsAnonymous = u.IsAnonymous, LoginProvider = u.Provider, IsPremium = premium,
            RemainingDays = premium ? (int)Math.Ceiling((u.PremiumEnd - DateTime.Now).TotalDays) : 0, PayementPlan = premium ? Plans.First(p => p.Id == u.PlanId).Name : "",
            HasBotProfile = Bots.ContainsKey(u.Id), CurrentCategoryId = u.CategoryId
        };
    }

    // Premium access: only with a store transaction id; it lasts the plan's days from its start.
    // A start date may be set again later only for a plan the user has bought (never before its purchase).
    public bool Grant(User u, int planId, string transaction, DateTime? start = null)
    {
        var plan = Plans.FirstOrDefault(p => p.Id == planId);
        if (plan == null || string.IsNullOrWhiteSpace(transaction)) return false;
        if (start == null) u.Purchases[planId] = (transaction, DateTime.Now);
        var from = start == null || start < u.Purchases[planId].Date ? u.Purchases[planId].Date : start.Value;
        (u.PlanId, u.PremiumEnd) = (planId, from.AddDays(plan.NbrOfDays));
        return true;
    }

    public List<BookmarksDto> BookmarksOf(User u, int licence) => Bookmarks.Where(b => b.U == u && Chapters.Any(c => c.Id == b.B.ChapterId && c.ExamId == licence)).Select(b => b.B).ToList();
    public bool SetBookmark(User u, BookmarksDto b)
    {
        var c = Chapters.FirstOrDefault(x => x.Id == b.ChapterId);
        if (c == null) return false;
        Bookmarks.RemoveAll(x => x.U == u && x.B.ChapterId == c.Id);
        if (b.LevelId != BookmarkLevel.None)
            Bookmarks.Add((u, new BookmarksDto { Id = Bookmarks.Count + 1, ExamTitle = c.Licence.Title, ChapterId = c.Id, ChapterTitle = c.Title, ChapterPicture = c.Picture, SourceId = b.SourceId, LevelId = b.LevelId, Level = Levels[(int)b.LevelId], Source = b.SourceId == BookmarkSource.BookmarkSourceManual ? "Manuel" : "Automatique" }));
        return true;
    }

    // Statistics, all computed from the user's simulator logs (sent by the app or made by finished server-side series).
    public IEnumerable<SimulatorLogDto> LogsOf(User u) => Logs.Where(l => l.U == u).Select(l => l.L);
    IEnumerable<AnswerLogDto> Given(User u) => LogsOf(u).SelectMany(l => l.AnswerLogs ?? new()).Where(a => a.HasBeenGiven);
    Dictionary<int, bool> Latest(User u) => Given(u).GroupBy(a => a.QuestionId).ToDictionary(g => g.Key, g => g.OrderBy(a => a.Date).Last().IsRight);

    // Per chapter: Count = exercise series done on it; AverageScore = % right among all the user's given answers to its questions.
    public List<ChapterResultDto> ChapterResults(User u, int licence) => Chapters.Where(c => c.ExamId == licence).Select(c =>
    {
        var g = Given(u).Where(a => a.ChapterId == c.Id).ToList();
        return new ChapterResultDto { ChapterId = c.Id, Count = LogsOf(u).Count(l => l.SimulatorType == SimulatorTypeDto.Exercice && l.EntityId == c.Id), AverageScore = g.Count == 0 ? 0 : 100 * g.Count(a => a.IsRight) / g.Count, ExamTitle = c.Licence.Title, ChapterTitle = c.Title, ChapterPicture = c.Picture, IsLimited = c.IsLimited };
    }).ToList();

    // Progress score: % of the licence's questions whose latest given answer is right.
    public int ProgressScore(User u)
    {
        var qs = LicenceQuestions(u.CategoryId);
        var latest = Latest(u);
        return qs.Count == 0 ? 0 : 100 * qs.Count(q => latest.TryGetValue(q.Id, out var r) && r) / qs.Count;
    }

    // Smart exam: available (100 %) once 50 different questions of the licence have been answered; 2 % per question before.
    public int SmartPercentage(User u, int licence)
    {
        var latest = Latest(u);
        return Math.Min(100, 2 * LicenceQuestions(licence).Count(q => latest.ContainsKey(q.Id)));
    }

    public SimulatorsHistoryDto History(User u, SimulatorTypeDto t)
    {
        var l = LogsOf(u).Where(x => x.SimulatorType == t && (t == SimulatorTypeDto.Exercice || x.EntityId == u.CategoryId)).ToList();
        return new SimulatorsHistoryDto
        {
            Count = l.Count, AverageScore = l.Count == 0 ? 0 : l.Average(x => x.Score), NbrOfSuccess = l.Count(x => x.IsASuccess),
            Results = l.Select(x => new SimulatorResultDto { SimulatorId = x.Id, EntityId = x.EntityId, SimulatorType = x.SimulatorType, ExamId = u.CategoryId, IsASuccess = x.IsASuccess, IsFinished = x.IsFinished, StartDate = x.StartDate, EndDate = x.EndDate, Score = x.Score, NbrOfQuestions = x.NbrOfQuestions, Duration = x.EndDate - x.StartDate, NbrOfErrors = x.NbrOfQuestions - (x.AnswerLogs ?? new()).Count(a => a.IsRight) }).ToList()
        };
    }

    // Server-side series. A question is seen once the user has given an answer to it.
    public SimulatorDto Start(User u, SimulatorTypeDto t, int entity, IEnumerable<QuestionDto> qs)
    {
        var d = new SimulatorDto { Id = Series.Count + 1, UserId = u.Id, SimulatorType = t, EntityId = entity, Questions = qs.ToList() };
        Series.Add(new Series { U = u, Dto = d });
        return d;
    }
    // Smart: 25 questions, those the user last answered wrong first, then unseen ones, then the rest.
    public IEnumerable<QuestionDto> Smart(User u, int licence)
    {
        var latest = Latest(u);
        return Shuffle(LicenceQuestions(licence)).OrderBy(q => latest.TryGetValue(q.Id, out var r) ? (r ? 2 : 0) : 1).Take(25);
    }
    public IEnumerable<QuestionDto> Unseen(User u, int licence) { var seen = Latest(u); return LicenceQuestions(licence).Where(q => !seen.ContainsKey(q.Id)); }
    public IEnumerable<QuestionDto> Ultimate(User u, int licence)
    {
        var seen = Latest(u);
        return Shuffle(LicenceQuestions(licence)).OrderBy(q => seen.ContainsKey(q.Id)).Take(Licence(licence).NbrQuestions);
    }

    public AnswerResultDto Answer(Series s, AnswerLogDto m)
    {
        var i = s.Dto.Questions.FindIndex(q => q.Id == m.QuestionId);
        if (i < 0) return null;
        var q = s.Dto.Questions[i];
        var right = q.Answers.Any(a => a.Id == m.AnswerId && a.IsRight);
        s.Answers[q.Id] = new AnswerLogDto { AnswerId = m.AnswerId, QuestionId = q.Id, ChapterId = q.ChapterID, QuestionChapterId = q.QuestionChapterId, SimulatorId = s.Dto.Id, QuestionNumber = i, Date = DateTime.Now, IsRight = right, IsSerious = q.IsSeriousFault, HasBeenGiven = true };
        return new AnswerResultDto { AnswerId = m.AnswerId, QuestionId = q.Id, IsRight = right, AnswerInfo = q.AnswerInfo };
    }

    public SimulatorResultDto Result(Series s)
    {
        var d = s.Dto;
        var logs = d.Questions.Select((q, i) => s.Answers.TryGetValue(q.Id, out var a) ? a : new AnswerLogDto { QuestionId = q.Id, ChapterId = q.ChapterID, QuestionChapterId = q.QuestionChapterId, SimulatorId = d.Id, QuestionNumber = i, IsSerious = q.IsSeriousFault }).ToList();
        bool exam = d.SimulatorType is SimulatorTypeDto.Examen or SimulatorTypeDto.Smart or SimulatorTypeDto.Ultimate;
        // As the app scores: 1 point per right answer, -4 per serious fault in exams, never below 0.
        int score = Math.Max(0, logs.Count(a => a.IsRight) - (exam ? 4 * logs.Count(a => a.HasBeenGiven && !a.IsRight && a.IsSerious) : 0)), n = logs.Count;
        var licence = Licence(d.SimulatorType == SimulatorTypeDto.Exercice ? Chapters.First(c => c.Id == d.EntityId).ExamId : d.SimulatorType == SimulatorTypeDto.Priorities ? s.U.CategoryId : d.EntityId);
        int need = d.SimulatorType switch { SimulatorTypeDto.Examen or SimulatorTypeDto.Ultimate => licence.NbrToSucceed, SimulatorTypeDto.Smart => 21, SimulatorTypeDto.Exercice => 12, SimulatorTypeDto.Priorities => 7, _ => (int)Math.Ceiling(n * 0.8) };
        var end = s.End ?? DateTime.Now;
        return new SimulatorResultDto
        {
            SimulatorId = d.Id, EntityId = d.EntityId, SimulatorType = d.SimulatorType, ExamId = licence?.Id ?? 0, ChapterId = d.SimulatorType == SimulatorTypeDto.Exercice ? d.EntityId : 0,
            IsASuccess = score >= need, IsFinished = s.End != null, StartDate = s.Start, EndDate = end, Score = score, NbrOfQuestions = n,
            Title = score >= need ? "Réussi !" : "Raté...", Subtitle = $"{score}/{n}, {need} pour réussir", Duration = end - s.Start, NbrOfErrors = logs.Count(a => !a.IsRight), AnswerLogs = logs,
            Details = !exam ? new() : logs.GroupBy(a => a.ChapterId).Select(g =>
            {
                var c = Chapters.FirstOrDefault(x => x.Id == g.Key);
                int good = g.Count(a => a.IsRight);
                return new SimulatorResultDetailsDto { ExamId = d.EntityId, ChapterId = g.Key, Chapter = c?.Title, Picture = c?.Picture, NbrOfQuestions = g.Count(), NbrOfGoodAnswers = good, NbrOfErrors = g.Count() - good, AverageScore = 100 * good / g.Count() };
            }).OrderByDescending(x => x.AverageScore).ToList()
        };
    }

    public SimulatorResultDto Finish(Series s)
    {
        if (s.End == null)
        {
            s.End = DateTime.Now;
            var r = Result(s);
            Logs.Add((s.U, new SimulatorLogDto { Id = Logs.Count + 1, SimulatorType = r.SimulatorType, SimulatorOrigin = s.Dto.SimulatorOrigin, EntityId = r.EntityId, Score = r.Score, NbrOfQuestions = r.NbrOfQuestions, IsASuccess = r.IsASuccess, IsFinished = true, StartDate = r.StartDate, EndDate = r.EndDate, AnswerLogs = r.AnswerLogs }));
        }
        return Result(s);
    }

    // The chatbot stand-in: the bank's question sharing most words with the asked one gives its answer and answer info.
    static readonly HashSet<string> Common = new() { "pour", "avec", "dans", "quel", "quelle", "quelles", "quels", "sont", "peut", "elle", "mais", "cette", "faut" };
    static HashSet<string> Words(string s) => Regex.Split((s ?? "").ToLowerInvariant(), @"[^\p{L}\d]+").Where(w => w.Length > 3 && !Common.Contains(w)).ToHashSet();
    public string Chat(string question)
    {
        var w = Words(question);
        var best = Questions.Select(q => (q, n: Words(q.Title).Count(w.Contains))).OrderByDescending(x => x.n).First();
        return best.n == 0 ? "Je n'ai trouvé aucune question de la matière qui corresponde. Peux-tu reformuler ?"
            : $"« {best.q.Title} » Réponse : {best.q.Answers.First(a => a.IsRight).Entitled}. {best.q.AnswerInfo}";
    }
}
