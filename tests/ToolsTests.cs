/*
 * Exercises the debug console, the memory display, the server checks and the catalogue merge
 * inside a running harness. Loaded starts that harness and waits until start-up data is ready.
 * Logs collects log messages from the moment it is called. Each test adds a component through a
 * Run command, or calls the merge directly, and then checks what it produced: UI text, log lines
 * or files in the server's data folder.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using LitJson;
using StoreManeger;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class ToolsTests
    {
        static List<string> Logs()
        {
            var logs = new List<string>();
            // The handler stays subscribed after the method returns, so the list goes on filling
            // for as long as the test runs.
            Application.logMessageReceived += (text, stack, type) => logs.Add(text);
            return logs;
        }
        static Harness Loaded(bool server = true)
        {
            var h = new Harness(server: server);
            // && binds tighter than ||, so this reads as loaded || (!server && status starts with
            // "Error"): a serverless start-up may stop at its error status instead.
            Harness.Until(() => StoreData.ins.storeDataIsLoaded || !server && StoreData.ins.Status.StartsWith("Error"), what: "start-up data");
            return h;
        }

        [Fact]
        public void DebugConsoleColoursEntriesAndKeepsTheLastOnes()
        {
            using var h = Loaded();
            h.Run("add DebugConsole");
            var console = Object.FindObjectOfType<DebugConsole>();
            // With room for three entries, the four logs below push out "one", and only the
            // warning is wrapped in a yellow colour tag.
            console.maxLines = 3;
            Debug.Log("one"); Debug.LogWarning("two"); Debug.Log("three"); Debug.Log("four");
            string text = console.debugText.text;
            Assert.Equal("<color=yellow>two</color>\nthree\nfour\n", text);
            Debug.LogError("bad");
            // After the error, the text still has exactly three newlines, so the error and its
            // trace take the place of older entries.
            Assert.Equal(3, console.debugText.text.Count(c => c == '\n')); // a stack trace's lines count too
        }

        [Fact]
        public void MemoryUsageDisplayShowsTheProcessMemory()
        {
            using var h = Loaded();
            h.Run("add MemoryUsageDisplay", "wait 0.1");
            string text = Object.FindObjectOfType<MemoryUsageDisplay>().memoryUsageText.text;
            // GC and Allocated may be negative, Reserved must be positive (it starts with 1-9),
            // and Unused Reserved is non-negative; the short wait lets the display write its text
            // first.
            Assert.Matches(@"^GC Memory: -?[\d.]+ MB\nAllocated: -?[\d.]+ MB\nReserved: [1-9][\d.]* MB\nUnused Reserved: [\d.]+ MB$", text);
        }

        [Fact]
        public void SqlTestAndServerTestReachTheServer()
        {
            using var h = Loaded();
            var logs = Logs();
            h.Run("add SQL_Test", "add ServerTest");
            // Both messages must arrive, one from the order request and one from the form upload,
            // before the files are read.
            Harness.Until(() => logs.Any(l => l.StartsWith("Order sent successfully! Server response: ")) && logs.Contains("Form upload complete!"), what: "answers");
            // The stored orders are parsed and written back out as JSON text before the item name
            // is searched for.
            var orders = JsonNode.Parse(File.ReadAllText(Path.Combine(h.ServerData, "db/orders.json"))).ToJsonString();
            Assert.Contains("Coffee -Ex C", orders);
            // The uploaded copy must match the local Store-1.json byte for byte.
            Assert.Equal(File.ReadAllText(StoreDirectory.LocalAssetsPath + "Store-1.json"), File.ReadAllText(Path.Combine(h.ServerData, "api/store/TestingStoreFile")));
        }

        [Fact]
        public void WithTheServerStoppedTheChecksLogTheirErrors()
        {
            using var h = Loaded(server: false);
            var logs = Logs();
            File.WriteAllText(StoreDirectory.LocalAssetsPath + "Store-1.json", "{\"boards\":[]}");
            h.Run("add SQL_Test", "add ServerTest");
            // Beyond this wait there is no assertion: the test passes once both error messages
            // have been logged.
            Harness.Until(() => logs.Any(l => l.StartsWith("Error sending order: ")) && logs.Any(l => l.StartsWith("Cannot connect to destination host")), what: "errors");
        }

        [Fact]
        public void UpdateSubJsonFollowsTheCatalogueKeepsIdsAndDropsWhatIsGone()
        {
            using var h = Loaded();
            string main = "[{\"code\":\"B\",\"desc\":\"new b\",\"note\":\"nb\"},{\"code\":\"N\"},{\"code\":\"A\",\"desc\":\"new a\",\"note\":\"\"}]";
            string sub = "[{\"id\":3,\"code\":\"A\",\"desc\":\"a\",\"note\":\"x\",\"price\":\"2.00\"},{\"id\":7,\"code\":\"B\",\"desc\":\"b\",\"note\":\"\",\"price\":\"1.00\"},{\"id\":5,\"code\":\"G\",\"desc\":\"g\",\"note\":\"\"}]";
            var logs = Logs();
            // Trace: B keeps id 7 and price 1.00 but takes desc and note from main; N is new and
            // gets id 8, one above the largest id in sub, along with price "0.0", empty texts and
            // one layer; A keeps id 3; G is missing from main and is dropped with a log line.
            JsonData merged = JsonMapper.ToObject(JSONComparer.ins.UpdateSubJson(main, sub));
            // The result follows main's order, not sub's.
            Assert.Equal(new[] { "B", "N", "A" }, Enumerable.Range(0, merged.Count).Select(i => merged[i]["code"].ToString()));
            Assert.Equal(new[] { 7, 8, 3 }, Enumerable.Range(0, merged.Count).Select(i => (int)merged[i]["id"]));
            Assert.Equal("new b", merged[0]["desc"].ToString());
            Assert.Equal("nb", merged[0]["note"].ToString());
            Assert.Equal("1.00", merged[0]["price"].ToString());
            Assert.Equal(("0.0", "", ""), (merged[1]["price"].ToString(), merged[1]["desc"].ToString(), merged[1]["note"].ToString()));
            Assert.Equal("1", merged[1]["layers"].ToString());
            Assert.Contains("Some items removed due to main JSON file", logs);
        }
    }
}
