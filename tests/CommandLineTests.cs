/*
 * Checks how CommandLine splits a command string, using '/' as the option prefix and ':' as the
 * value separator. The first token becomes ExecutablePath, the first option's name becomes
 * Argument, and later options keep their values. A trailing '>' token is taken as OutputRedirect
 * rather than as an attribute.
 */
using Devart.CodeCompare;
using Xunit;

public class CommandLineTests
{
    [Fact]
    public void FirstOptionIsTheArgumentAndLaterOptionsKeepTheirValues()
    {
        var commandLine = new CommandLine('/', ':');
        commandLine.Parse("\"C:\\app dir\\app.exe\" /compare /W1:\"c:\\a b.txt\" /t first.txt");

        Assert.Equal("C:\\app dir\\app.exe", commandLine.ExecutablePath);
        Assert.Equal("compare", commandLine.Argument);
        Assert.True(commandLine.HasOption("COMPARE"));
        // The option that became Argument yields null from GetOption, yet HasOption still finds it
        // without regard to case.
        Assert.Null(commandLine.GetOption("compare"));
        Assert.Equal("c:\\a b.txt", commandLine.GetOption("w1").Value);
        // A single unnamed attribute gives an option without its own value.
        Assert.Equal("first.txt", commandLine.GetOption("t").Value);
        Assert.Equal(4, commandLine.Arguments.Count);
    }

    [Fact]
    public void RedirectAndLeadingAttributesAreKeptApart()
    {
        var commandLine = new CommandLine('/', ':');
        commandLine.Parse("app.exe left.txt right.txt >out.log");

        Assert.Equal("out.log", commandLine.OutputRedirect);
        Assert.Null(commandLine.Argument);
        var leading = Assert.Single(commandLine.Options);
        Assert.Equal(2, leading.Attributes.Count);
        Assert.Equal("right.txt", leading.Attributes[1].Value);
    }
}
