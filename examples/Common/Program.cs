// Example of the Common library (part 005): interface strings, value conversion, checks, files and resources.
// Run: dotnet run --project examples/Common [ru-RU|en-US]
using System;
using System.IO;
using Common;
using WorkflowForms;

// StringManager and resource:// paths find the assembly "Common" as Common.dll in the current folder
Environment.CurrentDirectory = AppContext.BaseDirectory;
StringManager.Init();
StringManager.SetSystemLocale(args.Length > 0 ? args[0] : "ru-RU");
Console.WriteLine(StringManager.GetSysString("welcome"));

// values as forms hand them over: text with either decimal separator, arrays, matrices
Console.WriteLine(ValueConverter.GetDecimalValue("1234,50") + 1);
Console.WriteLine(string.Join(" ", ValueConverter.GetIntArrayValue(new object[] { "1", 2L, true })));
Console.WriteLine(string.Join(" ", ValueConverter.GetArrayValue(new[] { new[] { "a", "b" }, new[] { "c", "d" } }, 1)));
Console.WriteLine(ValueConverter.ScalarEquals(new[] { 5 }, "5"));
try
{
    ValueConverter.GetIntValue("many");
}
catch (Exception e)
{
    Console.WriteLine(e.Message);
}

// checks of Russian requisites and of an e-mail address
foreach (string inn in new[] { "7707083893", "7707083894" })
    Console.WriteLine($"INN {inn}: {WorkflowForms.Common.IsINN(inn)}");
Console.WriteLine($"SNILS 112-233-445 95: {WorkflowForms.Common.IsSNILS("112-233-445 95")}");
Console.WriteLine($"e-mail support@example.com: {WorkflowForms.Common.IsEmail("support@example.com")}");

// a file on disk and a resource embedded in an assembly are read the same way
string path = Path.Combine(Path.GetTempPath(), "common-example.txt");
File.WriteAllText(path, "a file on disk");
foreach (string file in new[] { path, FileLoader.GetResourceFiles("resource://Common/MultiLanguage", "ru_*")[0] })
    using (var reader = new StreamReader(FileLoader.LoadFile(file)))
        Console.WriteLine($"{file}: {reader.ReadLine()}");
File.Delete(path);
