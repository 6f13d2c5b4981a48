using System;
using System.IO;
using Xunit;

// One class: each test changes the process's current folder and console.
public class PackageUnpackerTests : IDisposable
{
	/// <summary>
	/// Unique temporary folder for this test; the constructor makes it the current folder, so
	/// relative paths such as p.zba land inside it.
	/// </summary>
	private readonly string dir;

	public PackageUnpackerTests()
	{
		dir = Path.Combine(Path.GetTempPath(), "zba-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		Directory.SetCurrentDirectory(dir);
	}

	public void Dispose()
	{
		// Steps out of the folder first, so it is no longer the current folder when it is deleted
		// with all its contents.
		Directory.SetCurrentDirectory(Path.GetTempPath());
		Directory.Delete(dir, true);
	}

	/// <summary>
	/// Writes the package as p.zba unless it is null, then captures everything Main prints; the
	/// finally restores the real console even when Main throws.
	/// </summary>
	private static string Run(string package, params string[] args)
	{
		if (package != null)
		{
			File.WriteAllText("p.zba", package);
		}
		StringWriter output = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(output);
		try
		{
			PackageUnpacker.Main(args);
		}
		finally
		{
			Console.SetOut(console);
		}
		return output.ToString();
	}

	[Fact]
	public void UnpacksFoldersThenFiles()
	{
		// The file under a/b comes before its folders; the base64 AAEC must give bytes 0, 1, 2 and
		// aGk= must give hi.
		string output = Run("<zba><file><path>a/b/bin.dat</path><data>AAEC</data></file>"
			+ "<folder><path>a</path></folder><folder><path>a/b</path></folder>"
			+ "<file><path>a/t.txt</path><data>aGk=</data></file></zba>", "p.zba");
		Assert.Equal(new byte[] { 0, 1, 2 }, File.ReadAllBytes("a/b/bin.dat"));
		Assert.Equal("hi", File.ReadAllText("a/t.txt"));
		Assert.EndsWith("解包完毕" + Environment.NewLine, output);
	}

	[Fact]
	public void RefusesPathOutsideFolder()
	{
		// The second path names this folder in other case: on Linux, another folder.
		string upper = "../" + Path.GetFileName(Directory.GetCurrentDirectory()).ToUpperInvariant();
		foreach (string path in new[] { "../x", upper })
		{
			string output = Run("<zba><folder><path>" + path + "</path></folder></zba>", "p.zba");
			// The relative path resolves against the test folder, so neither path may create a
			// folder beside it.
			Assert.False(Directory.Exists(path));
			Assert.Contains("解包文件出错", output);
			Assert.Contains("路径超出解包目录", output);
		}
	}

	[Fact]
	public void RefusesMissingFile()
	{
		// With a null package no p.zba is written, and the first call passes Main no arguments at
		// all.
		Assert.Contains("错误: 没有指定zba文件!", Run(null));
		Assert.Contains("错误: nope.zba 不存在!", Run(null, "nope.zba"));
	}
}
