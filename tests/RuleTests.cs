/*
 * Covers the task list's filter string language, the dates given to the next copy of a repeating
 * task, and how loading an old file cleans up duplicate IDs and bad parents and converts its
 * filters. Each test starts from TestSupport.NewApp and works on the static App lists. Titles
 * reads the filtered and sorted view, and OriginalList is used wherever every task is needed.
 */
using System;
using System.ComponentModel;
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
        static string[] Titles()
        {
            // Reflects the current Filter and sort, unlike OriginalList.
            return App.Tasks.Cast<Task>().Select(t => t.Title).ToArray();
        }

        [Fact]
        public void FilterStringsAsTheTreeAndCustomFiltersWriteThem()
        {
            TestSupport.NewApp();
            Project home = new Project("Home");
            App.Projects.Add(home);
            App.Tasks.Add(new Task("Pay rent") { Project = home, Due = DateTime.Today });
            App.Tasks.Add(new Task("Buy milk") { Star = true, Status = StatusType.NextAction });
            App.Tasks.Add(new Task("Feed cat") { Tag = "pets, home", Priority = PriorityType.Top });

            App.Tasks.Filter = "ProjectTitleString = Home";
            Assert.Equal(new[] { "Pay rent" }, Titles());

            // The "u" format is sortable text, so comparing strings follows date order, from today
            // 00:00 up to tomorrow 00:00. "{" means not less than, as the conversion checked at
            // the end of the file shows.
            App.Tasks.Filter = "HasDueDate = true <AND> DueText { '" + DateTime.Today.ToString("u") + "' <AND> DueText < '"
                + DateTime.Today.AddDays(1).ToString("u") + "'";
            Assert.Equal(new[] { "Pay rent" }, Titles());

            // Star and Next Action pick "Buy milk", and the clause after "|" picks "Feed cat".
            App.Tasks.Filter = "Star = true <AND> Status = Next Action | TagString=home";
            Assert.Equal(new[] { "Buy milk", "Feed cat" }, Titles());

            // ">" searches within the title and ignores case, so MILK finds "Buy milk".
            App.Tasks.Filter = "Title>'MILK'";
            Assert.Equal(new[] { "Buy milk" }, Titles());
            Assert.True(App.Tasks.IsSearching);
            // Separators inside the quotes are part of the searched text.
            App.Tasks.Filter = "Title>'milk | cat'";
            Assert.Empty(Titles());
            App.Tasks.Filter = "Title>'buy <AND> milk'";
            Assert.Empty(Titles());

            // Clearing the filter brings all three tasks back before sorting.
            App.Tasks.Filter = null;
            App.Tasks.ApplySort("Priority", ListSortDirection.Descending);
            // Feed cat is the only Top task, so a descending sort puts it first.
            Assert.Equal("Feed cat", Titles()[0]);
            Assert.Equal(1, App.Tasks.CountFilteredItemsFor(FilteredBindingList<Task>.AND + "Priority = Top"));
        }

        [Fact]
        public void FilterClausesCompareByTheirPropertysType()
        {
            TestSupport.NewApp();
            Task t = new Task("Plan trip") { Tag = "travel, family", Priority = PriorityType.Medium, Status = StatusType.NextAction };
            TaskList tasks = App.Tasks;
            tasks.Add(t);
            // Parses a filter and tests only t, leaving tasks.Filter unchanged.
            Func<string, bool> passes = filter => tasks.IsFiltered(t, FilteredBindingList<Task>.SimpleParseFilterString(filter));

            Assert.True(passes("TagString = family"));
            Assert.False(passes("ContextTitleString = No"));
            Assert.True(passes("Status = Next Action <AND> Priority } High"));
            Assert.True(passes("Priority { Low <AND> Priority < Top"));
            Assert.False(passes("Priority = Urgent"));
            // "!" means not equal, matching the conversion of "NOT =" on load.
            Assert.True(passes("Priority ! Urgent"));
            // Star is false, yet this passes, so <AND> binds tighter than "|": (Star AND trip) OR
            // IsComplete = false.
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
            // 9 December 2026 is a Wednesday and the due date on the 11th is a Friday.
            report.Start = new DateTime(2026, 12, 9);
            report.Due = new DateTime(2026, 12, 11, 17, 0, 0);
            Task step = new Task("Draft") { Frequency = FrequencyType.WithParent, Due = new DateTime(2026, 12, 10) };
            App.Tasks.Add(step);
            step.Parent = report;

            report.SetComplete(true, true, true);

            Task next = App.Tasks.OriginalList.Single(t => t.Title == "Report" && !t.IsComplete);
            // The next weekday after Friday the 11th is Monday the 14th, three days on, and the
            // time of 17:00 is kept.
            Assert.Equal(new DateTime(2026, 12, 14, 17, 0, 0), next.Due);
            // Start moves by the same three days, to Saturday the 12th, without skipping the
            // weekend.
            Assert.Equal(new DateTime(2026, 12, 12), next.Start);
            // The subtask's due date also moves three days, from Thursday the 10th to Sunday the
            // 13th.
            Assert.Equal(new DateTime(2026, 12, 13), next.Subtasks.Single().Due);

            Task daily = new Task("Water plants") { Frequency = FrequencyType.Daily, Regenerate = true, Due = new DateTime(2020, 1, 1, 8, 0, 0) };
            App.Tasks.Add(daily);
            daily.IsComplete = true;
            // With Regenerate set, the next due date counts from today rather than from the old
            // 2020 due date, keeping 8:00; the new copy is added last.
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

            // Both projects have ID 5, and only the later one, B, is kept.
            Assert.Equal("B", App.Projects.Single().Title);
            // "NOT =" becomes "!", "AND" becomes "<AND>" and "NOT <" becomes "{".
            Assert.Equal("Star ! true <AND> Priority { Low", App.CustomFilters.Single().Filter);
            // Duplicate task ID 1 keeps only the later task, Second.
            Assert.Equal(new[] { "Second", "No id", "Own parent", "Orphan" }, App.Tasks.OriginalList.Select(t => t.Title));
            // The task saved with ID 0 is given a negative ID.
            Assert.True(App.Tasks.OriginalList[1].ID < 0);
            // A task that is its own parent and one whose parent ID 99 doesn't exist both end up
            // with ParentID 0.
            Assert.All(App.Tasks.OriginalList, t => Assert.Equal(0, t.ParentID));
            // After the load, the file version equals the current FILE_VERSION.
            Assert.Equal(App.FILE_VERSION, App.FileVersion);
        }
    }
}
