using System;
using System.IO;
using System.Linq;
using Xunit;

namespace EldeTec.Tests
{
    /// <summary>
    /// The rules the data jobs rest on: the filter language, repeat dates and IDs on load.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void FilterStringsParseIntoClausesAndOrEntries()
        {
            var infos = FilteredBindingList<Task>.SimpleParseFilterString(
                "IsComplete = false <AND> Title>'a <AND> b | c' | Priority!Top  <AND>  StartText{'x'<AND>Star}true");

            Assert.Equal(new[] { "IsComplete", "Title", null, "Priority", "StartText", "Star" }, infos.Select(i => i.PropName).ToArray());
            Assert.Equal(new[] { FilterOperator.EqualTo, FilterOperator.GreaterThan, FilterOperator.Or, FilterOperator.Not,
                FilterOperator.NotLessThan, FilterOperator.NotGreaterThan }, infos.Select(i => i.OperatorValue).ToArray());
            Assert.Equal(new object[] { "false", "a <AND> b | c", null, "Top", "x", "true" }, infos.Select(i => i.CompareValue).ToArray());
            Assert.Null(FilteredBindingList<Task>.SimpleParseFilterString("  "));
        }

        [Fact]
        public void FilterClausesCompareByTheirPropertysType()
        {
            TestSupport.NewApp();
            Task t = new Task("Plan trip") { Tag = "travel, family", Priority = PriorityType.Medium, Status = StatusType.NextAction };
            TaskList tasks = App.Tasks;
            tasks.Add(t);
            Func<string, bool> passes = filter => tasks.IsFiltered(t, FilteredBindingList<Task>.SimpleParseFilterString(filter));

            Assert.True(passes("TagString = family"));
            Assert.False(passes("ContextTitleString = No"));
            Assert.True(passes("Status = Next Action <AND> Priority } High"));
            Assert.True(passes("Priority { Low <AND> Priority < Top"));
            Assert.False(passes("Priority = Urgent"));
            Assert.True(passes("Priority ! Urgent"));
            Assert.True(passes("Star = true <AND> Title>'trip' | IsComplete = false"));
            Assert.False(passes("IsComplete = false <AND> Star = true | Title>'beach'"));
            Assert.True(passes("DueText } '2026-01-01'"));
        }

        [Fact]
        public void RepeatDatesSkipWeekendsAndMoveStartAndSubtasks()
        {
            TestSupport.NewApp();
            Task report = new Task("Report") { Frequency = FrequencyType.Weekdays };
            App.Tasks.Add(report);
            report.Start = new DateTime(2026, 12, 9);
            report.Due = new DateTime(2026, 12, 11, 17, 0, 0);
            Task step = new Task("Draft") { Frequency = FrequencyType.WithParent, Due = new DateTime(2026, 12, 10) };
            App.Tasks.Add(step);
            step.Parent = report;

            report.SetComplete(true, true, true);

            Task next = App.Tasks.OriginalList.Single(t => t.Title == "Report" && !t.IsComplete);
            Assert.Equal(new DateTime(2026, 12, 14, 17, 0, 0), next.Due);
            Assert.Equal(new DateTime(2026, 12, 12), next.Start);
            Assert.Equal(new DateTime(2026, 12, 13), next.Subtasks.Single().Due);

            Task daily = new Task("Water plants") { Frequency = FrequencyType.Daily, Regenerate = true, Due = new DateTime(2020, 1, 1, 8, 0, 0) };
            App.Tasks.Add(daily);
            daily.IsComplete = true;
            Assert.Equal(DateTime.Today.AddDays(1).AddHours(8), App.Tasks.OriginalList.Last().Due);
        }

        [Fact]
        public void LoadRepairsIdsAndConvertsOldFilters()
        {
            App app = TestSupport.NewApp();
            string file = Path.Combine(Environment.GetEnvironmentVariable("XDG_CONFIG_HOME"), "old.xml");
            File.WriteAllText(file,
                "<EldeTec Version=\"1\">" +
                "<Projects Count=\"2\"><Project><ID>5</ID><Title>A</Title></Project><Project><ID>5</ID><Title>B</Title></Project></Projects>" +
                "<CustomFilters Count=\"1\"><CustomFilter><Name>Open</Name><Filter>Star NOT = true AND Priority NOT &lt; Low</Filter></CustomFilter></CustomFilters>" +
                "<Tasks Count=\"5\">" +
                "<Task><ID>1</ID><Title>First</Title></Task><Task><ID>1</ID><Title>Second</Title></Task>" +
                "<Task><ID>0</ID><Title>No id</Title></Task>" +
                "<Task><ID>3</ID><Title>Own parent</Title><ParentID>3</ParentID></Task>" +
                "<Task><ID>4</ID><Title>Orphan</Title><ParentID>99</ParentID></Task>" +
                "</Tasks></EldeTec>");

            Assert.True(app.OpenFile(file));

            Assert.Equal("B", App.Projects.Single().Title);
            Assert.Equal("Star ! true <AND> Priority { Low", App.CustomFilters.Single().Filter);
            Assert.Equal(new[] { "Second", "No id", "Own parent", "Orphan" }, App.Tasks.OriginalList.Select(t => t.Title));
            Assert.True(App.Tasks.OriginalList[1].ID < 0);
            Assert.All(App.Tasks.OriginalList, t => Assert.Equal(0, t.ParentID));
            Assert.Equal(App.FILE_VERSION, App.FileVersion);
        }
    }
}
