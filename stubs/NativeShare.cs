// Stand-in for the NativeShare plug-in: prints the subject and text that it is given to share.
using System;

public class NativeShare
{
    private string subject;
    private string text;

    public NativeShare SetSubject(string subject)
    {
        this.subject = subject;
        return this;
    }

    public NativeShare SetText(string text)
    {
        this.text = text;
        return this;
    }

    public void Share()
    {
        Console.WriteLine("Share: " + subject + "\n" + text);
    }
}
