using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SoftActivate.Licensing;
using TelreVan.Forms;
using TelreVan.Licensing;
using Xunit;

// The licensing tests and SettingsTests share the one Settings.xml file and WinForms dialogs: run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TelreVan.NT8.Tests
{
    public class LicensingTests
    {
        const string TypedKey = "TEST1-TEST2-TEST3-TEST4-TEST5";
        static readonly int[] FeatureBits = { 1, 2, 4, 8, 16, 0 };
        internal static string FilePath => Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + AppDetails.DataSubfolder + "\\Settings.xml";

        static readonly ProductDescriptor[] Products =
        {
            new ProductDescriptor { Id = 1, Name = "Product A", PublicKey = "public-key-a", HasFeatures = true, ActivatedMessage = "Activated A" },
            new ProductDescriptor { Id = 2, Name = "Product B", PublicKey = "public-key-b", HasFeatures = false, ActivatedMessage = "Activated B" },
        };

        // Runs action while a timer answers the dialogs it opens: the key-entry dialog gets the key and OK,
        // a MessageBox is read and closed, another window's title is noted. Returns the texts the user was shown.
        static List<string> Answer(string key, Action action)
        {
            var shown = new List<string>();
            var handled = new HashSet<Form>();
            var text = typeof(MessageBox).GetNestedType("MessageBoxForm", BindingFlags.NonPublic).GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && handled.Add(f)).ToArray())
                    {
                        if (form is DbgForm dbg) { dbg.DbgInfo = key; dbg.DialogResult = DialogResult.OK; }
                        else if (text.DeclaringType.IsInstanceOfType(form)) { shown.Add((string)text.GetValue(form)); form.Close(); }
                        else shown.Add(form.Text); // e.g. the waiting dialog, which closes itself
                    }
                };
                timer.Start();
                action();
            }
            return shown;
        }

        // Runs test with the given settings stored, then puts the settings file back as it was.
        internal static void WithSettings(Dictionary<string, string> stored, Action test)
        {
            string saved = File.Exists(FilePath) ? File.ReadAllText(FilePath) : null;
            try
            {
                if (File.Exists(FilePath))
                    File.Delete(FilePath);
                var settings = new Settings();
                settings.LoadSettings();
                foreach (var pair in stored)
                    settings.SetSetting(pair.Key, pair.Value);
                settings.Save();
                test();
            }
            finally
            {
                if (saved != null) File.WriteAllText(FilePath, saved);
                else if (File.Exists(FilePath)) File.Delete(FilePath);
            }
        }

        [Fact]
        public void KeyTypedIntoDialogIsRefusedAndNothingIsLicensed()
        {
            WithSettings(new Dictionary<string, string>(), () =>
            {
                var licensing = new ProductFamilyLicensing(Products, 1);

                // 0 as Validate passes it: a key no template accepts goes no further.
                int productId = 0;
                var shown = Answer(TypedKey, () => licensing.ShowActivationDialog(ref productId));
                Assert.Equal(new[] { "The license key '" + TypedKey + "' is not for this product." }, shown);

                var settings = new Settings();
                settings.LoadSettings();
                Assert.Null(settings.GetSetting("LicenseKey"));
                Assert.Null(settings.GetSetting("ActivationKey"));
                Assert.Null(licensing.LicenseKey);
                Assert.Null(licensing.ActivationKey);
                Assert.False(licensing.IsReady());
                Assert.All(FeatureBits, bits => Assert.False(licensing.CheckLicense(Products, bits)));
            });
        }

        [Fact]
        public void StoredKeyThatNoTemplateAcceptsIsRefusedAtValidate()
        {
            var stored = new Dictionary<string, string> { ["LicenseKey"] = TypedKey, ["ActivationKey"] = "ACTIVATION", ["ActivationHardwareId"] = "HARDWARE" };
            WithSettings(stored, () =>
            {
                var licensing = new ProductFamilyLicensing(Products, 1);
                Assert.Equal(TypedKey, licensing.LicenseKey);

                var shown = Answer(TypedKey, licensing.Validate);
                Assert.Equal(new[] { "Invalid license key '" + TypedKey + "'." }, shown);
                Assert.Null(licensing.RunningProductLicensing);
                Assert.False(licensing.IsReady());
                Assert.All(FeatureBits, bits => Assert.False(licensing.CheckLicense(Products, bits)));

                Assert.Empty(Answer(TypedKey, licensing.Validate)); // runs once per instance

                int productId = 1; // online activation of the stored key: refused behind the waiting dialog
                shown = Answer(TypedKey, () => licensing.Activate(ref productId));
                Assert.Equal(2, shown.Count);
                Assert.Equal("Please Wait", shown[0]);
                Assert.StartsWith("Activation error: ", shown[1]);
                Assert.Null(licensing.ActivationKey);
                Assert.All(FeatureBits, bits => Assert.False(licensing.CheckLicense(Products, bits)));
            });
        }

        [Fact]
        public void MaskKeyShowsAtMostFiveCharacters()
        {
            Assert.Null(ProductFamilyLicensing.MaskKey(null));
            Assert.Equal("", ProductFamilyLicensing.MaskKey(""));
            Assert.Equal("...", ProductFamilyLicensing.MaskKey("ABCDE"));
            Assert.Equal("TEST1...", ProductFamilyLicensing.MaskKey(TypedKey));
        }
    }
}
