/*
 * Tests the editor tools that read and write the Android app name in per-language strings.xml
 * files and the bundle id in the CI file. Each test points Application.dataPath at an Assets
 * folder inside its own temporary directory, and disposal puts the old path back before deleting
 * that directory. The CI file is placed in the temporary directory itself, one level above Assets,
 * where SetBundleID finds it.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class EditorToolsTests : GameTest, IDisposable
{
    /// <summary>
    /// Created per test instance, so tests never see each other's files.
    /// </summary>
    private readonly string root = Directory.CreateTempSubdirectory("editor-tools-").FullName;
    private readonly string dataPath = Application.dataPath;

    public EditorToolsTests()
    {
        Application.dataPath = Path.Combine(root, "Assets");
    }

    /// <summary>
    /// The path is restored first so later tests see the real data path, then the directory is
    /// removed and the inherited Dispose runs.
    /// </summary>
    void IDisposable.Dispose()
    {
        Application.dataPath = dataPath;
        Directory.Delete(root, true);
        Dispose();
    }

    /// <summary>
    /// An unrelated "other" string comes before app_name, so the reader must pick the entry by its
    /// name attribute rather than take the first one.
    /// </summary>
    private void WriteStrings(string values, string appName)
    {
        var folder = Path.Combine(Application.dataPath, "Plugins/Android/res", values);
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "strings.xml"),
            "<resources><string name=\"other\">x</string><string name=\"app_name\">" + appName + "</string></resources>");
    }

    [Fact]
    public void AppNameIsReadAndWrittenPerLanguage()
    {
        // English is read from the plain "values" folder, the other languages from folders with a
        // language suffix.
        WriteStrings("values", "Rollercoaster");
        WriteStrings("values-ru", "Горки");
        WriteStrings("values-de", "Achterbahn");

        Assert.Equal("Rollercoaster", ApplicationNameXMLParser.GetNameToField(SystemLanguage.English));
        Assert.Equal("Горки", ApplicationNameXMLParser.GetNameToField(SystemLanguage.Russian));
        Assert.Equal("Achterbahn", ApplicationNameXMLParser.GetNameToField(SystemLanguage.German));

        // Writing the English name must change only the "values" file; the Russian file is checked
        // afterwards to stay as it was.
        ApplicationNameXMLParser.SetNameToXml(SystemLanguage.English, "Coaster Park");
        Assert.Equal("Coaster Park", ApplicationNameXMLParser.GetNameToField(SystemLanguage.English));
        Assert.Equal("Горки", ApplicationNameXMLParser.GetNameToField(SystemLanguage.Russian));
    }

    [Fact]
    public void MissingStringsFileLogsAnErrorAndHasNoPath()
    {
        // No strings.xml was written, so the path is null, an error containing "File NotFound" is
        // logged, and reading the name gives an empty string.
        Assert.Null(ApplicationNameXMLParser.GetPathOnApplicationNameXML(SystemLanguage.German));
        Assert.Contains("File NotFound", Log);
        Assert.Equal(string.Empty, ApplicationNameXMLParser.GetNameToField(SystemLanguage.German));
    }

    [Fact]
    public void SetBundleIdChangesOnlyTheBundleIdInTheCiFile()
    {
        var ci = Path.Combine(root, ".gitlab-ci.yml");
        // Other variables and a build job surround BUNDLE_ID; the asserts below check they survive
        // the rewrite unchanged.
        File.WriteAllText(ci, "variables:\n  BUNDLE_ID: com.old.app\n  PROJECT_NAME: Rollercoaster\n"
            + "build:\n  stage: build\n  script:\n  - ./build.sh\n");

        YAMLBuildProjectParser.SetBundleID("com.new.app");

        var written = File.ReadAllText(ci);
        Assert.Contains("BUNDLE_ID: com.new.app", written);
        Assert.DoesNotContain("com.old.app", written);
        Assert.Contains("PROJECT_NAME: Rollercoaster", written);
        Assert.Contains("stage: build", written);
        Assert.Contains("- ./build.sh", written);
    }
}
