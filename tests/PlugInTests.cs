using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using FileHold.DesktopApplication;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ExportMetadata.Tests
{
   // Runs the plug-in in the stand-in host as the host's Main joins them, with the shipped configuration beside the test exe.
   public class PlugInTests : IDisposable
   {
      private static readonly string folder = Path.GetDirectoryName(Application.ExecutablePath);
      private static readonly string configPath = Path.Combine(folder, "ExportMetadataConfig.xml");
      private static readonly string outputPath = Path.Combine(folder, "ExportMetadata.txt");
      /// <summary>
      /// Read in each instance's initializer, before any test edits it, so Dispose can put it back;
      /// a missing file here fails the test before it starts.
      /// </summary>
      private readonly string shippedConfig = File.ReadAllText(configPath);
      /// <summary>
      /// Message text of every modal box run has closed, in the order the timer met them, gathered
      /// across all run calls of one test.
      /// </summary>
      private readonly List<string> boxTexts = new List<string>();
      /// <summary>
      /// Taken one per box in order: each gets the box, may act on it or on files first, and
      /// returns the DialogResult that closes it.
      /// </summary>
      private readonly Queue<Func<Form, DialogResult>> answers = new Queue<Func<Form, DialogResult>>();

      public PlugInTests()
      {
         // Deleting a missing file does nothing, so this only clears output left from earlier.
         File.Delete(outputPath);
      }

      public void Dispose()
      {
         // Writes back the text read at construction, which also recreates the file after the
         // theory row that deletes it.
         File.WriteAllText(configPath, shippedConfig);
         File.Delete(outputPath);
      }

      private void configure(string oldText, string newText)
      {
         // If oldText doesn't occur the file is rewritten unchanged, so a mistyped oldText leaves
         // the shipped setting in force with no error; successive calls build on each other.
         File.WriteAllText(configPath, File.ReadAllText(configPath).Replace(oldText, newText));
      }

      // Runs action on this thread, noting the text of each modal box that it opens and closing the box with the next
      // answer (OK when none is left).
      private void run(Action action)
      {
         // seen.Add returns false for a box already handled, so a box still open at a later tick
         // is neither recorded nor answered twice.
         HashSet<Form> seen = new HashSet<Form>();
         // This timer ticks through this thread's message loop, so ticks only come while action
         // pumps messages, as a modal box's own loop does; disposing it stops ticks reaching later
         // runs.
         using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer())
         {
            timer.Interval = 100;
            timer.Tick += (sender, e) =>
            {
               // ToList takes the new boxes before any is answered, so closing them doesn't change
               // the collection being walked.
               foreach (Form box in Application.OpenForms.Cast<Form>().Where(form => form.Modal && seen.Add(form)).ToList())
               {
                  FieldInfo messageBoxText = box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                  // A box whose type has a non-public field msgbox_text gives its text from it;
                  // any other modal form must hold exactly one control named labelMessage, or find
                  // throws.
                  boxTexts.Add(messageBoxText != null ? (string)messageBoxText.GetValue(box) : find(box, "labelMessage").Text);
                  // Setting DialogResult on a modal form closes it and makes its ShowDialog return
                  // that value; with the queue empty the answer is OK.
                  box.DialogResult = answers.Count > 0 ? answers.Dequeue()(box) : DialogResult.OK;
               }
            };
            timer.Start();
            action();
         }
      }

      private static Control find(Control parent, string name)
      {
         // Searches nested controls too; Single throws when the name is missing or repeated.
         return parent.Controls.Find(name, true).Single();
      }

      private MainForm startHost()
      {
         MainForm host = null;
         // The constructor calls the plug-in's AfterConnect, which may show error boxes for a bad
         // configuration, so it runs under run to have them recorded and closed instead of
         // blocking.
         run(() => host = new MainForm());
         host.Show();
         return host;
      }

      private static ToolStripItemCollection sendMenu(MainForm host)
      {
         // Each call hands the same strip to the plug-in again, so the Send items are returned as
         // they stand after one more opening.
         return ((ToolStripMenuItem)host.PrepareDocumentContextMenu().Items["menuSend"]).DropDownItems;
      }

      private void export(MainForm host, params int[] documents)
      {
         ListView documentList = (ListView)find(host, "documentList");
         // Indices follow the store's document order; selections are only ever added, so
         // export(host) with no indices repeats the current selection.
         foreach (int index in documents)
            documentList.Items[index].Selected = true;
         run(() => sendMenu(host)["itemExportMetadata"].PerformClick());
      }

      private static string expectedExport(string path)
      {
         // Export of list items 0 and 2, documents 1 and 3 of different schemas: a field missing
         // from a document's schema shows as its name followed by no such field, and each
         // document's block ends with the output path.
         return "Invoice 1001 (document 1, schema Invoice 1)\n"
            + "Version 1, control numbers INV-1001 / INV-1001-1, Approved, owner Ann Lee\n"
            + "Customer: Northwind | region: Europe; France | amount: 1250.00\n"
            + "Parties: Parties: no such field | department: Department: no such field | term: Term: no such field\n"
            + "Exported to " + path + "\n"
            + "Supply contract (document 3, schema Contract 2)\n"
            + "Version 2, control numbers CON-7 / CON-7-2, Approved, owner Ann Lee\n"
            + "Customer: Customer: no such field | region: Region: no such field | amount: Amount: no such field\n"
            + "Parties: Northwind; Contoso | department: Legal; Contracts | term: 24 months\n"
            + "Exported to " + path + "\n";
      }

      /// <summary>
      /// PlugInName is blanked, yet the item reads Export metadata; opening the menu twice must
      /// still leave one plug-in item, ahead of E-mail.
      /// </summary>
      [Fact]
      public void HostShowsThePlugInItemInTheSendMenuBeforeEmail()
      {
         configure("<PlugInName>Export metadata</PlugInName>", "<PlugInName></PlugInName>");
         using (MainForm host = startHost())
         {
            sendMenu(host);
            ToolStripItemCollection items = sendMenu(host);
            Assert.Equal(new[] { "itemExportMetadata", "itemEmail" }, items.Cast<ToolStripItem>().Select(item => item.Name));
            Assert.Equal("Export metadata", items[0].Text);
            Assert.Empty(boxTexts);
         }
      }

      [Fact]
      public void ExportReplacesTheOutputFileWithTheTemplateFilledForEachDocument()
      {
         // With the shipped settings this stale file must be replaced, not added to, and no box
         // asked about.
         File.WriteAllText(outputPath, "an older export");
         using (MainForm host = startHost())
            export(host, 0, 2);

         Assert.Equal(expectedExport(outputPath), File.ReadAllText(outputPath));
         Assert.Empty(boxTexts);
      }

      [Fact]
      public void ExportAppendsTheDateAndTimeToTheDefaultFileName()
      {
         configure("<AppendDateAndTime>false", "<AppendDateAndTime>true");
         // Emptying FileName leaves the default name, which must then carry the date and time.
         configure("<FileName>ExportMetadata.txt", "<FileName>");
         using (MainForm host = startHost())
            export(host, 0, 2);

         // Single fails unless exactly one stamped file was written; it is deleted before parsing
         // so a bad name doesn't linger.
         string written = Directory.GetFiles(folder, "ExportMetadata_*.txt").Single();
         File.Delete(written);
         // ParseExact throws unless the name is ExportMetadata, an underscore, eight date digits,
         // an underscore and six time digits; that throw is the assertion.
         DateTime.ParseExact(Path.GetFileNameWithoutExtension(written), "'ExportMetadata'_yyyyMMdd_HHmmss", null);
      }

      [Fact]
      public void ExportWaitsForAnExistingFileToBeDeletedOrCancelled()
      {
         configure("<WaitForDeletion>false", "<WaitForDeletion>true");
         File.WriteAllText(outputPath, "an older export");
         using (MainForm host = startHost())
         {
            // First export: the existing-file box is answered Cancel, so nothing is written.
            answers.Enqueue(box => DialogResult.Cancel);
            export(host, 0, 2);
            Assert.Equal("an older export", File.ReadAllText(outputPath));

            // Second export, same selection: the box answered OK while the file still exists comes
            // back, and the next answer deletes the file before OK lets the export go on, making
            // three boxes in all.
            answers.Enqueue(box => DialogResult.OK);
            answers.Enqueue(box =>
            {
               File.Delete(outputPath);
               return DialogResult.OK;
            });
            export(host);
         }

         Assert.Equal(3, boxTexts.Count);
         Assert.All(boxTexts, text => Assert.Equal("The output file already exists. Delete or move it, then click Retry.", text));
         Assert.Equal(expectedExport(outputPath), File.ReadAllText(outputPath));
      }

      [Fact]
      public void PostProcessCommandRunsOnTheOutputFileOrTellsWhyNot()
      {
         string copyPath = Path.Combine(folder, "Invoice 1001.txt");
         // /bin/cp copies the output to a file named after the document, so this part needs a
         // system with that program.
         string copyCommand = "/bin/cp [[OutputFileName]] " + Path.Combine(folder, "[[DocumentName]].txt");
         File.Delete(copyPath);
         configure("<PostProcessCommand>", "<PostProcessCommand>" + copyCommand);
         using (MainForm host = startHost())
            export(host, 0, 2);
         // The copy may appear after the click returns, so wait up to 50 × 100 ms = 5 seconds.
         for (int i = 0; i < 50 && !File.Exists(copyPath); ++i)
            Thread.Sleep(100);
         Assert.Equal(expectedExport(outputPath), File.ReadAllText(copyPath));
         File.Delete(copyPath);

         // The box must show the id tag substituted in quotes, 1 becoming "1"; Single also proves
         // the working command showed no box.
         configure(copyCommand, "/no/such/program [[DocumentId]]");
         using (MainForm host = startHost())
            export(host, 0, 2);
         Assert.StartsWith("The post-process command /no/such/program \"1\" could not be run on the file " + outputPath + ".",
            boxTexts.Single());
      }

      /// <summary>
      /// Each row spoils the configuration one way: no file, a bare ampersand that breaks the XML,
      /// a tag start that is only a space once the character entity is parsed, or a missing
      /// template; the plug-in must add nothing and show one box, Contains allowing for added
      /// detail.
      /// </summary>
      [Theory]
      [InlineData(null, null, "The configuration file was not found beside the program.")]
      [InlineData("Export metadata<", "Export & metadata<", "The configuration file is not valid XML")]
      [InlineData("<TagStartCharacters>[[", "<TagStartCharacters>&#32;", "The tag start and end characters must not be empty or blank.")]
      [InlineData("<TemplatePath>", "<TemplatePath>/no/such/template.txt", "The template file /no/such/template.txt was not found.")]
      public void ConfigurationFaultsShowTheirErrorAndLeaveTheMenuAlone(string oldText, string newText, string message)
      {
         if (oldText == null)
            File.Delete(configPath);
         else
            configure(oldText, newText);

         using (MainForm host = startHost())
            Assert.Equal(new[] { "itemEmail" }, sendMenu(host).Cast<ToolStripItem>().Select(item => item.Name));
         Assert.Contains(message, boxTexts.Single());
      }

      [Fact]
      public void AnOutputPathThatCannotBeWrittenShowsAnError()
      {
         // A folder named like the output file makes writing fail; it is removed before the
         // assertion so a failure doesn't leave it for later tests.
         string folderPath = Path.Combine(folder, "folder.txt");
         Directory.CreateDirectory(folderPath);
         configure("<FileName>ExportMetadata.txt", "<FileName>folder.txt");
         using (MainForm host = startHost())
            export(host, 0, 2);
         Directory.Delete(folderPath);

         Assert.StartsWith("The output file " + folderPath + " can't be written", boxTexts.Single());
      }

      [Fact]
      public void MessageBoxWithDetailsNamesItsButtonsAndTogglesItsDetails()
      {
         List<string> seen = new List<string>();
         Func<Form, DialogResult> answer = box =>
         {
            seen.Add(find(box, "buttonOK").Text + "/" + find(box, "buttonCancel").Text);
            return DialogResult.OK;
         };
         // Four boxes are answered in order: plain OK/Cancel, RetryCancel with its details toggled
         // twice, YesNo closed with OK, and YesNo closed by clicking buttonCancel.
         answers.Enqueue(answer);
         answers.Enqueue(box =>
         {
            Control details = find(box, "detailsTextBox");
            Control detailsButton = find(box, "detailsBtn");
            int height = box.Height;
            for (int click = 0; click < 2; ++click)
            {
               ((Button)detailsButton).PerformClick();
               // The last figure is the height gained beyond the details box and its margin, 0
               // both times: showing details grows the box by exactly that much and hiding them
               // restores it.
               seen.Add(String.Format("{0} {1} {2} {3}", details.Visible, details.Text, detailsButton.Text,
                  box.Height - height - (details.Visible ? details.Height + details.Margin.Vertical : 0)));
            }
            // Closing with OK still yields Retry here and Yes for the next box, so Show reports
            // the first button as the chosen set's own result.
            return answer(box);
         });
         answers.Enqueue(answer);
         answers.Enqueue(box =>
         {
            ((Button)find(box, "buttonCancel")).PerformClick();
            return box.DialogResult;
         });
         DialogResult[] results = new DialogResult[4];
         run(() =>
         {
            results[0] = ShowMessageBoxWithDetails.Show(null, "the details", "the text", "the caption");
            results[1] = ShowMessageBoxWithDetails.Show(null, "the details", "the text", "the caption", MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning);
            results[2] = ShowMessageBoxWithDetails.Show(null, "the details", "the text", "the caption", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            results[3] = ShowMessageBoxWithDetails.Show(null, "the details", "the text", "the caption", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
         });

         Assert.Equal(new[] { "OK/Cancel", "True the details Hide details 0", "False the details Show details 0", "Retry/Cancel", "Yes/No" }, seen);
         Assert.Equal(new[] { DialogResult.OK, DialogResult.Retry, DialogResult.Yes, DialogResult.No }, results);
         // Empty details must be refused before any box opens, since no timer runs here to close
         // one.
         Assert.Throws<ArgumentException>(() => ShowMessageBoxWithDetails.Show(null, "", "", "", MessageBoxButtons.OK, MessageBoxIcon.Error));
      }
   }
}
