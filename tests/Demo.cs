// Test helpers: every operation runs in demo mode, so a timer closes the About box that comes first.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using VALSANO.FuzzyDupesNet;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FuzzyDupesNet.Tests
{
    static class Demo
    {
        /// <summary>About boxes closed so far, with the texts of their labels.</summary>
        public static readonly List<Dictionary<string, string>> AboutBoxes = new List<Dictionary<string, string>>();
        /// <summary>Other dialogs (message boxes) closed so far, by their title.</summary>
        public static readonly List<string> OtherDialogs = new List<string>();
        /// <summary>Runs once on the open About box before it closes.</summary>
        public static Action<Form> OnAbout;
        // True while OnAbout runs: a Run inside it leaves that About box open.
        static bool busy;

        public static T Run<T>(Func<T> operation)
        {
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (f is AboutForm)
                    {
                        if (busy) continue;
                        busy = true;
                        AboutBoxes.Add(Texts(f));
                        var act = OnAbout;
                        OnAbout = null;
                        if (act != null) act(f);
                        busy = false;
                        f.Close();
                    }
                    else if (f.Modal)
                    {
                        OtherDialogs.Add(f.Text);
                        f.Close();
                    }
                }
            };
            timer.Start();
            try
            {
                return operation();
            }
            finally
            {
                timer.Stop();
                timer.Dispose();
            }
        }

        public static Dictionary<string, string> Texts(Control c)
        {
            var d = new Dictionary<string, string>();
            foreach (Control child in c.Controls)
            {
                foreach (var kv in Texts(child)) d[kv.Key] = kv.Value;
                d[child.Name] = child.Text;
            }
            return d;
        }

        public static DataTable People()
        {
            return Table(new[] { "Name", "City" },
                new object[] { "John Smith", "Springfield" },
                new object[] { "Mary Miller", "Riverside" },
                new object[] { "Jon Smith", "Springfield" },
                new object[] { "Peter Brown", "Lakeview" },
                new object[] { "Marie Miller", "Riverside" });
        }

        // Names grouped by FuzzyDupesID, each group sorted, groups sorted.
        public static List<string> Groups(DataTable R)
        {
            return R.Rows.Cast<DataRow>().GroupBy(r => (string)r["FuzzyDupesID"])
                .Select(g => string.Join("|", g.Select(r => r["Name"].ToString()).OrderBy(n => n)))
                .OrderBy(s => s).ToList();
        }

        public static DataTable Table(string[] columns, params object[][] rows)
        {
            var T = new DataTable("T");
            foreach (string c in columns) T.Columns.Add(c, typeof(object));
            foreach (object[] r in rows) T.Rows.Add(r);
            return T;
        }

        public static List<object> Column(DataTable T, string name)
        {
            return T.Rows.Cast<DataRow>().Select(r => r[name]).ToList();
        }
    }

    /// <summary>A cell value that runs an action the first time the library reads it as text.</summary>
    class Trigger
    {
        public Action Act;
        public string Text;
        public override string ToString()
        {
            var act = Act;
            Act = null;
            if (act != null) act();
            return Text;
        }
    }
}
