/*
 * Uses xUnit to check that the plug-in adds its buttons to the detail toolbars only after logon
 * and only once. It also checks that clicking a button either shows a message box or opens a URL
 * ending in the selected record's ID. xUnit creates a new class instance per test, so each test
 * gets its own stub host with three named bars and a freshly loaded plug-in. The tests then drive
 * the host through Logon, ShowView and Click. Opens detects a launched URL through a script placed
 * at that URL's path, while MessageBoxes closes and counts the forms a click shows, and
 * ClickOpensOrAsks nests the two.
 */
using Act.UI;
using Act.UI.Core;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Lanteno.Link2formsActPlugin.Tests
{
    public class Link2formsPluginTests
    {
        private readonly ActApplication app = new ActApplication();

        public Link2formsPluginTests()
        {
            // The French bar is included because ContactButton expects the contact button on it as
            // well as on the English bar.
            foreach (var name in new[] { "Contact Detail Toolbar", "Barre d'outils Détails du contact", "Opportunity Detail Toolbar" })
                app.Explorer.CommandBarCollection.Add(new CommandBar { Name = name });
            ((IPlugin)new Link2formsPlugin()).OnLoad(app);
        }

        /// <summary>
        /// Counts the controls carrying that command. A count of 1 after repeated ShowView or Logon
        /// calls shows that no duplicate was added.
        /// </summary>
        private int Buttons(string barName, string command)
        {
            return app.Explorer.CommandBarCollection[barName].ControlCollection.Count(control => control.Command == command);
        }

        // Mono 6.8 runs Process.Start(url) as a file under the working directory, so a script
        // standing at the URL's path tells whether the URL was opened.
        private static bool Opens(string url, Action click)
        {
            // Each call gets its own new directory, so a marker left by an earlier call cannot
            // count.
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            var script = Path.Combine(dir, url.Replace("//", "/"));
            var marker = Path.Combine(dir, "opened");
            Directory.CreateDirectory(Path.GetDirectoryName(script));
            File.WriteAllText(script, "#!/bin/sh\ntouch '" + marker + "'\n");
            Process.Start("chmod", "+x '" + script + "'").WaitForExit();
            // The working directory is process-wide. The script is found relative to it, so this
            // has to be set before click runs.
            Environment.CurrentDirectory = dir;
            click();
            // The script runs in another process, so the check waits up to 30 × 100 ms = 3 seconds
            // for the marker to appear.
            for (int i = 0; i < 30 && !File.Exists(marker); i++)
                Thread.Sleep(100);
            return File.Exists(marker);
        }

        // Closes the forms a click shows and counts them.
        private static int MessageBoxes(Action click)
        {
            int shown = 0;
            // A Windows Forms timer ticks through the message loop. A modal message box runs its
            // own message loop, so the tick fires and closes the box while the click is still
            // blocked inside it.
            var timer = new System.Windows.Forms.Timer { Interval = 300 };
            timer.Tick += (sender, e) =>
            {
                foreach (var form in Application.OpenForms.Cast<Form>().ToList())
                {
                    form.Close();
                    shown++;
                }
            };
            timer.Start();
            click();
            // The timer is stopped once click returns, so it cannot close forms shown by later
            // code.
            timer.Stop();
            return shown;
        }

        [Fact]
        public void ContactButton()
        {
            app.ShowView("Act.UI.IContactDetailView");
            // Before Logon, showing the view adds no button.
            Assert.Equal(0, Buttons("Contact Detail Toolbar", "L2f_link2forms"));

            app.Logon();
            // The view is shown twice after one logon, yet only one button must appear.
            app.ShowView("Act.UI.IContactDetailView");
            app.ShowView("Act.UI.IContactDetailView");
            Assert.Equal(1, Buttons("Contact Detail Toolbar", "L2f_link2forms"));
            Assert.Equal(1, Buttons("Barre d'outils Détails du contact", "L2f_link2forms"));
            Assert.Equal(0, Buttons("Opportunity Detail Toolbar", "L2f_link2forms"));

            // Switching to the opportunity view leaves the contact button in place.
            app.ShowView("Act.UI.IOpportunityDetailView");
            Assert.Equal(1, Buttons("Contact Detail Toolbar", "L2f_link2forms"));
        }

        // Logs on, shows the view and clicks the button with command on barName: with nothing
        // selected a message box shows and nothing opens; once select has set an ID, url + ID opens.
        private void ClickOpensOrAsks(string view, string barName, string command, string url, Action<Guid> select)
        {
            app.Logon();
            app.ShowView(view);
            var button = (CommandBarButton)app.Explorer.CommandBarCollection[barName].ControlCollection[command];

            // Nothing is selected yet, so this click must show exactly one message box and open no
            // URL. Opens runs inside MessageBoxes so that the box gets closed while the click
            // waits.
            Assert.Equal(1, MessageBoxes(() => Assert.False(Opens(url + Guid.Empty, () => app.Click(button)))));

            var id = Guid.NewGuid();
            select(id);
            // Once select has stored the new ID, the URL ending in that ID must open.
            Assert.True(Opens(url + id, () => app.Click(button)));
        }

        [Fact]
        public void Link2formsClick()
        {
            ClickOpensOrAsks("Act.UI.IContactDetailView", "Contact Detail Toolbar", "L2f_link2forms",
                "https://app.formshub.example/Forms/Submissions/CreateFromContact/",
                id => app.ApplicationState.CurrentContact = new Contact { ID = id });
        }

        [Fact]
        public void QuoteButton()
        {
            app.Logon();
            app.ShowView("Act.UI.IContactDetailView");
            Assert.Equal(0, Buttons("Opportunity Detail Toolbar", "L2f_quote"));

            app.ShowView("Act.UI.IOpportunityDetailView");
            app.ShowView("Act.UI.IOpportunityDetailView");
            // A second Logon followed by another ShowView must still leave exactly one quote
            // button.
            app.Logon();
            app.ShowView("Act.UI.IOpportunityDetailView");
            Assert.Equal(1, Buttons("Opportunity Detail Toolbar", "L2f_quote"));
        }

        [Fact]
        public void QuoteClick()
        {
            ClickOpensOrAsks("Act.UI.IOpportunityDetailView", "Opportunity Detail Toolbar", "L2f_quote",
                "https://app.formshub.example/Quotes/ManageNexusQuote/",
                id => app.ApplicationState.CurrentOpportunity = new Opportunity { ID = id });
        }
    }
}
