// A stand-in for the CRM host's plug-in API (Act.UI and Act.UI.Core), written from the plug-in's
// calls; it is not the host. Logon, Logoff, ShowView and Click do the host's part, so that the
// example and the tests can play the host and its user.
using System;
using System.Collections.Generic;
using System.Drawing;
using Act.UI.Core;

namespace Act.UI
{
    public interface IPlugin
    {
        void OnLoad(ActApplication actApp);
        void OnUnLoad();
    }

    public delegate void ViewEventHandler(object sender, ViewEventArgs e);

    public delegate void CommandHandler(string commandid);

    public class ViewEventArgs : EventArgs
    {
    }

    public class Contact
    {
        public Guid ID { get; set; }
    }

    public class Opportunity
    {
        public Guid ID { get; set; }
    }

    public class ApplicationState
    {
        public Contact CurrentContact { get; set; }
        public Opportunity CurrentOpportunity { get; set; }
    }

    public class Explorer
    {
        public CommandBarCollection CommandBarCollection { get; } = new CommandBarCollection();
    }

    public class ActApplication
    {
        private readonly Dictionary<string, CommandHandler> commands = new Dictionary<string, CommandHandler>();

        public event EventHandler AfterLogon;
        public event EventHandler BeforeLogoff;
        public event ViewEventHandler ViewLoaded;

        public string CurrentViewName { get; private set; }
        public ApplicationState ApplicationState { get; } = new ApplicationState();
        public Explorer Explorer { get; } = new Explorer();

        public void RegisterCommand(string commandId, CommandHandler handler)
        {
            commands[commandId] = handler;
        }

        public void RevokeCommand(string commandId)
        {
            commands.Remove(commandId);
        }

        public void Logon()
        {
            AfterLogon?.Invoke(this, EventArgs.Empty);
        }

        public void Logoff()
        {
            BeforeLogoff?.Invoke(this, EventArgs.Empty);
        }

        public void ShowView(string name)
        {
            CurrentViewName = name;
            ViewLoaded?.Invoke(this, new ViewEventArgs());
        }

        // Runs the button's own handler, or else the command registered under its Command.
        public void Click(CommandBarButton button)
        {
            if (button.Handler != null)
                button.Handler(button, EventArgs.Empty);
            else
                commands[button.Command](button.Command);
        }
    }
}

namespace Act.UI.Core
{
    public enum CommandBarType
    {
        Toolbar
    }

    public class CommandBarControl
    {
        public enum ItemDisplayStyle
        {
            Text,
            IconAndText
        }

        public string Command { get; set; }
        public string Text { get; set; }
        public bool IsVisible { get; set; }
        public ItemDisplayStyle DisplayStyle { get; set; }
        public List<CommandBarControl> SubItems { get; } = new List<CommandBarControl>();

        public void RemoveSubItem(CommandBarControl item)
        {
            SubItems.Remove(item);
        }
    }

    public class CommandBarButton : CommandBarControl
    {
        public CommandBarButton(string text, string toolTip, EventHandler handler, string command)
        {
            Text = text;
            Handler = handler;
            Command = command;
        }

        public EventHandler Handler { get; }
        public Icon Icon { get; set; }
    }

    public class CommandBar
    {
        public string Name { get; set; }
        public CommandBarType Type { get; set; }
        public bool CustomBar { get; set; }
        public CommandBarControlCollection ControlCollection { get; } = new CommandBarControlCollection();
    }

    public class CommandBarCollection : List<CommandBar>
    {
        public CommandBar this[string name] => Find(bar => bar.Name == name);
    }

    public class CommandBarControlCollection : List<CommandBarControl>
    {
        public CommandBarControl this[string command] => Find(control => control.Command == command);

        public bool Contains(string command)
        {
            return this[command] != null;
        }
    }
}
