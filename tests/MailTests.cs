/*
 * Checks that the business layer's mail methods each write exactly one new message file into the
 * shared mail folder. Each test compares the folder's file list before and after the call and then
 * searches the new file's text for header and body lines. A rejected address must add no file at
 * all.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

public class MailTests : StandInTest
{
    readonly BusinessLayer bl = new BusinessLayer();

    /// <summary>The one message that send delivers.</summary>
    static string Delivered(Func<object> send, object returns)
    {
        // Takes a snapshot of the folder before the call, so the message the call writes can be
        // found by set difference.
        var before = Directory.GetFiles(MailFolder);
        Assert.Equal(returns, send());
        // Single throws if the call added no file or more than one, so a missing or duplicate send
        // fails the test.
        return File.ReadAllText(Directory.GetFiles(MailFolder).Except(before).Single());
    }

    [Fact]
    public void ContactUsMailToTheSiteMailbox()
    {
        string mail = Delivered(() => bl.contactusmail("Asha", "Booking help", "asha@mail.example", "+91 9800000001", "A car for Friday"), true);
        foreach (var part in new[] { "To: carrental@mail.example", "Subject: Booking help", "Name: Asha", "Email: asha@mail.example",
                                     "Contact no.:+91 9800000001", "A car for Friday" })
            Assert.Contains(part, mail);
    }

    [Fact]
    public void ReferenceNumberMailedToACustomer()
    {
        string mail = Delivered(() => bl.SendMail("ravi@mail.example", "R-1001"), true);
        Assert.Contains("To: ravi@mail.example", mail);
        Assert.Contains("You Reference Number Is : R-1001", mail);
        // SendMailReg reports success with the string "Ok" rather than true, so that value is what
        // Delivered compares against.
        Assert.Contains("You Reference Number Is : R-1002", Delivered(() => bl.SendMailReg("ravi@mail.example", "R-1002"), "Ok"));
    }

    [Fact]
    public void NoMailToAnEmptyOrMalformedAddress()
    {
        int before = Directory.GetFiles(MailFolder).Length;
        Assert.False(bl.SendMail("", "R-1003"));
        Assert.Equal("The specified string is not in the form required for an e-mail address.", bl.SendMailReg("not an address", "R-1003"));
        // An unchanged file count shows that neither rejected address wrote a message.
        Assert.Equal(before, Directory.GetFiles(MailFolder).Length);
    }
}
