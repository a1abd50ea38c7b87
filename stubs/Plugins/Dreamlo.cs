// Stand-in for the dreamlo leaderboard service (Dreamlo): the board is kept locally (saved through PlayerPrefs),
// the best score per id; every Add/Delete answers through OnResult with the service's pipe text, best first,
// one "id|score|seconds|text|date|index" line per entry.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

public static class Dreamlo
{
    const string PrefKey = "dreamlo.board";
    public static event Action<string> OnResult;

    class Entry { public string id, text, date; public int score, seconds; }

    public static void Add(string id, int score, int seconds, string text)
    {
        List<Entry> board = Load();
        id = Clean(id);
        Entry e = board.Find(x => x.id == id);
        if (e == null) { e = new Entry { id = id, score = int.MinValue }; board.Add(e); }
        if (score > e.score)
        {
            e.score = score;
            e.seconds = seconds;
            e.text = Clean(text);
            e.date = DateTime.Now.ToString("M/d/yyyy h:mm:ss tt", CultureInfo.InvariantCulture);
        }
        Save(board);
    }

    public static void Delete(string id)
    {
        List<Entry> board = Load();
        board.RemoveAll(x => x.id == Clean(id));
        Save(board);
    }

    static string Clean(string s) { return (s ?? "").Replace("|", " ").Replace("\n", " ").Replace("\r", " "); }

    static List<Entry> Load()
    {
        var board = new List<Entry>();
        foreach (string line in PlayerPrefs.GetString(PrefKey, "").Split('\n'))
        {
            string[] f = line.Split('|');
            if (f.Length < 5) continue;
            board.Add(new Entry { id = f[0], score = int.Parse(f[1], CultureInfo.InvariantCulture), seconds = int.Parse(f[2], CultureInfo.InvariantCulture), text = f[3], date = f[4] });
        }
        return board;
    }

    static void Save(List<Entry> board)
    {
        board.Sort((a, b) => a.score != b.score ? b.score.CompareTo(a.score) : a.seconds.CompareTo(b.seconds));
        var text = new StringBuilder();
        for (int i = 0; i < board.Count; i++)
        {
            Entry e = board[i];
            text.Append(e.id).Append('|').Append(e.score.ToString(CultureInfo.InvariantCulture)).Append('|')
                .Append(e.seconds.ToString(CultureInfo.InvariantCulture)).Append('|').Append(e.text).Append('|')
                .Append(e.date).Append('|').Append(i.ToString(CultureInfo.InvariantCulture)).Append('\n');
        }
        string result = text.ToString();
        PlayerPrefs.SetString(PrefKey, result);
        foreach (Action<string> a in Live.Of(OnResult)) a(result);
    }
}
