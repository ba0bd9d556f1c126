/*
 * Runs exportPackages on the sample model's Traffic light diagram (ID 1) in folder mode,
 * optionally after SQL passed to Host.Open has altered the model, and parses the written .ym file
 * as JSON. Describe and Describe_transition flatten regions and transitions into one-line strings,
 * so whole structures are compared in one assertion. The tests pin down how unnamed transitions
 * are named, how partitions become regions, where forks and joins land, what happens to malformed
 * guards and behaviors, and how name clashes are resolved.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;
using yasmine_ea_addin;

/// <summary>
/// What exportPackages writes for the sample model's first diagram, as the chooser calls it.
/// </summary>
public class ExportTests
{
    /// <summary>
    /// changes is SQL applied to the sample model before the export; messages receives the feedback
    /// box text, and the result is the file named after the diagram in a new folder.
    /// </summary>
    static JObject Export(string changes, out string messages)
    {
        string folder = Host.NewFolder();
        // Folder mode takes only the directory of this path; the name "any" is not used.
        Host.AnswerSaveDialogs("Save in this directory", Path.Combine(folder, "any"));
        new yasmine_ea_addin_class().exportPackages(Host.Open(changes), new Dictionary<string, int> { { "Traffic light", 1 } }, false);
        messages = Host.Messages(Host.Shown<FeedbackBox>());
        Host.CloseAll();
        return JObject.Parse(File.ReadAllText(Path.Combine(folder, "Traffic light.ym")));
    }

    static string Describe(JToken region)
    {
        // Gives e.g. "region_Service: Check Repair | ": state names, a bar, then name:kind pairs,
        // so an empty pseudostate list leaves a trailing "| ".
        return region["name"] + ": " + string.Join(" ", region["states"].Select(s => s["name"])) + " | "
            + string.Join(" ", region["pseudostates"].Select(p => p["name"] + ":" + p["kind"]));
    }

    static string Describe_transition(JToken t)
    {
        // Fields are name, source -> target, comma-joined event names, guard, behavior and kind,
        // so an empty guard or behavior shows as two spaces between bars.
        return t["name"] + " | " + t["source"] + " -> " + t["target"] + " | " + string.Join(",", t["events"].Select(e => e["name"]))
            + " | " + t["guard"] + " | " + t["behavior"] + " | " + t["kind"];
    }

    [Fact]
    public void Export_writes_the_diagrams_state_machine()
    {
        string messages;
        JObject machine = Export("", out messages);
        Assert.Equal("Traffic light was exported." + System.Environment.NewLine, messages);

        // Events are listed with IDs counted from 1.
        Assert.Equal(new[] { "a:1", "b:2", "c:3", "done:4" }, machine["events"].Select(e => e["name"] + ":" + e["ID"]));
        Assert.Equal("root", (string)machine["root"]["name"]);
        JToken main = machine["root"]["regions"].Single();
        Assert.Equal("main_region: Idle Running Service Done | Initial:initial Decide:choice", Describe(main));
        // Running and Service are composite because they hold regions, and Done is the final
        // state.
        Assert.Equal(new[] { "simple_state", "composite_state", "composite_state", "final_state" }, main["states"].Select(state => (string)state["type"]));
        JToken idle = main["states"][0];
        // Idle's enter, do and exit behaviors, in that order.
        Assert.Equal("on_enter blink lamp_off", idle["enter_behavior"] + " " + idle["do_behavior"] + " " + idle["exit_behavior"]);
        // One region per partition, each holding the fork or join placed among its states.
        Assert.Equal(new[] { "left: Red Yellow Green | Split:fork", "right: Walk Blink Stop | Meet:join" }, main["states"][1]["regions"].Select(Describe));
        JToken service = main["states"][2];
        Assert.Equal("region_Service: Check Repair | ", Describe(service["regions"].Single()));
        Assert.Equal("In:entry_point", service["pseudostates"].Select(p => p["name"] + ":" + p["kind"]).Single());
        Assert.Equal("open_cover close_cover", service["enter_behavior"] + " " + service["exit_behavior"]);

        // Path prefixes used below: m for the main region, l and r for Running's two partitions, s
        // for Service's own region.
        const string m = "root/main_region/", l = "root/main_region/Running/left/", r = "root/main_region/Running/right/", s = "root/main_region/Service/region_Service/";
        // An unnamed transition is named "source path->target path" and gets COMPLETION_EVENT when
        // it has no event. refresh, which goes from Service into its own region, is the only one
        // with kind 1. The second transition named next, in Running's left partition, is renamed
        // next_1.
        Assert.Equal(new[]
        {
            m + "Initial->" + m + "Idle | " + m + "Initial -> " + m + "Idle | COMPLETION_EVENT |  |  | 0",
            "start | " + m + "Idle -> " + m + "Running | a,b |  |  | 0",
            "stop | " + m + "Running -> " + m + "Decide | c |  |  | 0",
            "repair | " + m + "Decide -> " + m + "Service | COMPLETION_EVENT | this->broken |  | 0",
            "fixed | " + m + "Service -> " + m + "Idle | done |  | Logger::log | 0",
            "refresh | " + m + "Service -> " + s + "Check | c |  |  | 1",
            s + "In->" + s + "Check | " + s + "In -> " + s + "Check | COMPLETION_EVENT |  |  | 0",
            "next | " + s + "Check -> " + s + "Repair | b |  |  | 0",
            "next_1 | " + l + "Red -> " + l + "Split | COMPLETION_EVENT |  |  | 0",
            l + "Split->" + l + "Yellow | " + l + "Split -> " + l + "Yellow | COMPLETION_EVENT |  |  | 0",
            l + "Split->" + l + "Green | " + l + "Split -> " + l + "Green | COMPLETION_EVENT |  |  | 0",
            r + "Walk->" + r + "Meet | " + r + "Walk -> " + r + "Meet | COMPLETION_EVENT |  |  | 0",
            r + "Blink->" + r + "Meet | " + r + "Blink -> " + r + "Meet | COMPLETION_EVENT |  |  | 0",
            r + "Meet->" + r + "Stop | " + r + "Meet -> " + r + "Stop | COMPLETION_EVENT |  |  | 0",
            m + "Decide->" + m + "Done | " + m + "Decide -> " + m + "Done | COMPLETION_EVENT |  |  | 0",
        }, machine["transitions"].Select(Describe_transition));
    }

    [Fact]
    public void Bad_guards_and_behaviors_are_dropped_and_ends_off_the_diagram_are_left_empty()
    {
        string messages;
        // Connector 103 (repair) gets a guard and 104 (fixed) a behavior that the exporter
        // rejects, and object 15 (Done) is taken off the diagram.
        JObject machine = Export("UPDATE t_connector SET PDATA2 = 'x > 1' WHERE Connector_ID = 103;"
            + "UPDATE t_connector SET PDATA3 = 'log it' WHERE Connector_ID = 104;"
            + "DELETE FROM t_diagramobjects WHERE Object_ID = 15;", out messages);
        JToken[] transitions = machine["transitions"].ToArray();
        Assert.Equal("repair | root/main_region/Decide -> root/main_region/Service | COMPLETION_EVENT |  |  | 0", Describe_transition(transitions[3]));
        Assert.Equal("fixed | root/main_region/Service -> root/main_region/Idle | done |  |  | 0", Describe_transition(transitions[4]));
        // The transition to the removed Done keeps its place, with an empty target and an empty
        // target part in its generated name.
        Assert.Equal("root/main_region/Decide-> | root/main_region/Decide ->  | COMPLETION_EVENT |  |  | 0", Describe_transition(transitions.Last()));
        // The rejected guard is warned about, while the rejected behavior is dropped without any
        // message.
        Assert.StartsWith("WARNING: guard is not in a good format.", messages);
        Assert.Contains("Transition no_name_transition has no valid target!", messages);
        Assert.DoesNotContain("behavior", messages);
    }

    [Fact]
    public void Less_than_and_ampersand_signs_in_guards_and_behaviors_are_unescaped()
    {
        string messages;
        // Raw <, && and :: in the stored text appear unchanged in the JSON output.
        JObject machine = Export("UPDATE t_connector SET PDATA2 = 'this->broken && level < 3', PDATA3 = 'Logger::log(a<b)' WHERE Connector_ID = 103;", out messages);
        Assert.Equal("repair | root/main_region/Decide -> root/main_region/Service | COMPLETION_EVENT | this->broken && level < 3 | Logger::log(a<b) | 0",
            Describe_transition(machine["transitions"][3]));
    }

    [Fact]
    public void Notes_and_classes_without_children_are_not_read_as_vertices()
    {
        string messages;
        // Adds a Note (33) and a childless Class (34) to diagram 1, and neither may show up as a
        // state or pseudostate.
        JObject machine = Export("INSERT INTO t_object VALUES (33, 'Note', 'Remark', 0, '{E0000000-0000-0000-0000-000000000033}', 2, 13),"
            + "(34, 'Class', 'Lamp', 0, '{E0000000-0000-0000-0000-000000000034}', 2, 0);"
            + "INSERT INTO t_diagramobjects VALUES (1, 33), (1, 34);", out messages);
        JToken main = machine["root"]["regions"].Single();
        Assert.Equal("main_region: Idle Running Service Done | Initial:initial Decide:choice", Describe(main));
        Assert.Equal("region_Service: Check Repair | ", Describe(main["states"][2]["regions"].Single()));
    }

    [Fact]
    public void A_log_that_cannot_be_written_is_reported_and_the_export_finishes()
    {
        // A folder in the log file's place makes the write fail.
        const string log = "D:\\EA_export_log.txt";
        // File.Delete clears a leftover log file and does not throw when there is none.
        File.Delete(log);
        Directory.CreateDirectory(log);
        try
        {
            string messages;
            Export("", out messages);
            // The export itself still succeeds and is reported before the log failure message.
            Assert.StartsWith("Traffic light was exported." + System.Environment.NewLine + "The log could not be written!", messages);
        }
        finally
        {
            // Removing the folder lets later exports write the log again.
            Directory.Delete(log);
        }
    }

    [Fact]
    public void A_fork_goes_to_the_lowest_region_that_holds_all_its_states()
    {
        string messages;
        // Split also leads to Walk, in Running's other partition, so it moves up to the main region.
        JObject machine = Export("INSERT INTO t_connector VALUES (115, NULL, 23, 24, NULL, NULL, NULL, '{C0000000-0000-0000-0000-000000000115}');"
            + "INSERT INTO t_diagramlinks VALUES (1, 115);", out messages);
        JToken main = machine["root"]["regions"].Single();
        // Split now sits in main_region after Decide, and left keeps its states but loses the
        // fork.
        Assert.Equal("main_region: Idle Running Service Done | Initial:initial Decide:choice Split:fork", Describe(main));
        Assert.Equal("left: Red Yellow Green | ", Describe(main["states"][1]["regions"][0]));
    }

    [Fact]
    public void Names_are_made_unique_by_appending_1_for_each_clash()
    {
        List<string> names = new List<string> { "S", "S_1" };
        // S and S_1 are taken, so S becomes S_1, clashes again and becomes S_1_1; the new name is
        // also added to the list through ref.
        Assert.Equal("S_1_1", SM_composite_state.add_name("S", ref names));
        Assert.Equal(new[] { "S", "S_1", "S_1_1" }, names);
    }
}
