// The console start of the phone stand-in: it does the host's part, creating the app on the platform
// stand-in, and takes typed commands, one a line (see the README).
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using PhoneStandIn;
using Xamarin.Forms;

for (int i = 0; i + 1 < args.Length; i++)
    if (args[i] == "--ping")
    {
        var target = args[i + 1].Split(':');
        FireAlert.Constants.pingDomain = target[0];
        FireAlert.Constants.pingPort = target[1];
    }

Phone.Start();
Phone.Error += e => Console.WriteLine($"ERROR {e.GetType().Name}: {e.Message}");
Phone.PageShown += page => Console.WriteLine($"PAGE {page.GetType().Name} \"{page.Title}\"");
Phone.DialogOpened += d => Console.WriteLine($"DIALOG {d.Title} | {d.Message} | {string.Join(", ", new[] { d.Accept, d.Cancel }.Where(b => b != null))}");
var app = Phone.Run(() => new FireAlert.App());
Phone.Show(app);

string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
{
    var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0)
        continue;
    try
    {
        if (words[0] == "wait")
            Thread.Sleep(int.Parse(words[1]));
        else if (words[0] == "answer")
        {
            if (!Phone.Dialogs.TryTake(out var dialog, 10000))
                throw new TimeoutException("no dialog opened");
            Phone.Answer(dialog, string.Join(" ", words.Skip(1)));
        }
        else
            Phone.Run(() => Command(Top(), words));
    }
    catch (Exception e)
    {
        Console.WriteLine($"ERROR {e.GetType().Name}: {e.Message}");
    }
}

Page Top() => app.MainPage is NavigationPage navigation ? navigation.CurrentPage : app.MainPage;

static IEnumerable<(string name, Element element)> Named(Page page) =>
    page.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
        .Where(f => f.IsDefined(typeof(GeneratedCodeAttribute)) && typeof(Element).IsAssignableFrom(f.FieldType))
        .Select(f => (f.Name, (Element)f.GetValue(page)));

static T Find<T>(Page page, string name) where T : Element =>
    page.FindByName<T>(name) ?? throw new ArgumentException($"no {typeof(T).Name} named {name}");

static void Command(Page page, string[] words)
{
    switch (words[0])
    {
        case "show":
            Console.WriteLine($"{page.GetType().Name} \"{page.Title}\"");
            foreach (var (name, element) in Named(page))
                Show(name, element);
            foreach (var item in page.ToolbarItems)
                Console.WriteLine($"  toolbar item \"{item.Text}\"");
            break;
        case "type":
            Find<Entry>(page, words[1]).Text = words.Length > 2 ? words[2] : "";
            break;
        case "click":
            var button = page.FindByName(words[1]) as Button
                ?? page.Descendants().OfType<Button>().FirstOrDefault(b => b.Text == words[1]);
            if (button != null)
                ((IButtonController)button).SendClicked();
            else
                ((IMenuItemController)page.ToolbarItems.FirstOrDefault(t => t.Text == words[1])
                    ?? throw new ArgumentException($"no button {words[1]}")).Activate();
            break;
        case "tap":
            Phone.Tap(Find<View>(page, words[1]));
            break;
        case "swipe":
            var (dx, dy) = words[2] switch { "left" => (-150, 0), "right" => (150, 0), "up" => (0, -150), "down" => (0, 150), _ => throw new ArgumentException("left, right, up or down") };
            Phone.Pan(Find<View>(page, words[1]), dx, dy);
            break;
        case "select":
            var list = page.Descendants().OfType<ListView>().First();
            ((IListViewController)list).NotifyRowTapped(int.Parse(words[1]), null);
            break;
        default:
            throw new ArgumentException("unknown command " + words[0]);
    }
}

static void Show(string name, Element element)
{
    var parts = new List<string>();
    foreach (var property in new[] { "Text", "Color", "BackgroundColor", "TextColor", "Source", "ImageSource", "IsRunning", "Progress", "IsVisible" })
    {
        var value = element.GetType().GetProperty(property)?.GetValue(element);
        if (value is Color color)
            value = color.IsDefault ? null : color.ToHex();
        if (value is FileImageSource file)
            value = file.File;
        if (property == "Text" && element is Entry { IsPassword: true } && value is string secret)
            value = new string('*', secret.Length);
        if (value != null)
            parts.Add($"{property}={value}");
    }
    Console.WriteLine($"  {name} ({element.GetType().Name}) {string.Join(" ", parts)}");
    if (element is ListView list)
        for (int i = 0; i < list.TemplatedItems.Count; i++)
            if (list.TemplatedItems[i] is TextCell cell)
                Console.WriteLine($"    {i}: {cell.Text} | {cell.Detail}");
}
