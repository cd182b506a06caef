// Plays the host: loads the plug-in as the CRM program does, logs on, selects the contact and the
// opportunity given as arguments, shows their detail views and clicks the plug-in's buttons.
using Act.UI;
using Act.UI.Core;
using Lanteno.Link2formsActPlugin;
using System;

namespace Link2formsExample
{
    static class Program
    {
        static void Main(string[] args)
        {
            var app = new ActApplication();
            // The bars are added before the plug-in loads so that they exist while it runs.
            // ShowAndClick later looks them up by name, and an absent name gives null, which would
            // throw when its ControlCollection is read.
            app.Explorer.CommandBarCollection.Add(new CommandBar { Name = "Contact Detail Toolbar" });
            app.Explorer.CommandBarCollection.Add(new CommandBar { Name = "Opportunity Detail Toolbar" });
            IPlugin plugin = new Link2formsPlugin();
            // OnLoad has to come before Logon and ShowView. The stub raises AfterLogon and
            // ViewLoaded only to handlers attached at that moment, so anything the plug-in
            // subscribes later would miss them.
            plugin.OnLoad(app);
            app.Logon();
            // new Guid throws FormatException if the argument is not a GUID. With no argument,
            // CurrentContact stays null.
            if (args.Length > 0)
                app.ApplicationState.CurrentContact = new Contact { ID = new Guid(args[0]) };
            if (args.Length > 1)
                app.ApplicationState.CurrentOpportunity = new Opportunity { ID = new Guid(args[1]) };
            ShowAndClick(app, "Act.UI.IContactDetailView", "Contact Detail Toolbar");
            ShowAndClick(app, "Act.UI.IOpportunityDetailView", "Opportunity Detail Toolbar");
            // Logoff raises BeforeLogoff while the plug-in is still loaded, and only then is
            // OnUnLoad called.
            app.Logoff();
            plugin.OnUnLoad();
        }

        static void ShowAndClick(ActApplication app, string view, string barName)
        {
            app.ShowView(view);
            Console.WriteLine("View " + view);
            // Every bar is listed, not just barName, so the output also shows buttons placed on
            // the other bar.
            foreach (CommandBar bar in app.Explorer.CommandBarCollection)
            {
                Console.WriteLine("  Bar " + bar.Name);
                foreach (CommandBarControl control in bar.ControlCollection)
                    Console.WriteLine("    " + control.Text + " (" + control.Command + ")");
            }
            // The foreach casts each control to CommandBarButton, so a control of any other type
            // throws InvalidCastException.
            foreach (CommandBarButton button in app.Explorer.CommandBarCollection[barName].ControlCollection)
            {
                Console.WriteLine("Click " + button.Text + " on " + barName);
                // A failing click is printed instead of ending the run, so the remaining buttons
                // are still clicked. One example is KeyNotFoundException when no command is
                // registered under the button's Command.
                try
                {
                    app.Click(button);
                    Console.WriteLine("  done");
                }
                catch (Exception ex)
                {
                    Console.WriteLine("  " + ex.Message);
                }
            }
        }
    }
}
