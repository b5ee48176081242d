using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ScriptParser;
using Xunit;

public class ScriptParserTests
{
    const string OnShow = "\n    var n = data[0] + data[1] * 256; // }\n    if (n > 0) { lock = 1; } note = \"}\" + '{';\n  ";
    const string Script =
        "form {\n" +
        "  size(400, 0x12C);\n" +
        "  group(\"Счётчик\", 10, 10, 380, 150) {\n" +
        "    checkbox(lock, \"Блокировка\", 10, 20);\n" +
        "    combobox(mode, \"Режим\", 10, 50, 100, \"Авто\", \"Ручной\");\n" +
        "    hexdigit(crc, \"CRC\", 120, 80, 0, 4);\n" +
        "    digit(count, \"Пробег\", 120, 110, 80);\n" +
        "  }\n" +
        "  picture(logo, \"logo\", 10, 170);\n" +
        "  onshow {" + OnShow + "}\n" +
        "  onapply { data[0] = parseInt(count) & 0xFF; }\n" +
        "}\n";

    [Fact]
    public void ParserBuildsNestedTreeAndSlicesHandlerBodies()
    {
        FormFuncNode form = Parser.Parse(Script);

        Assert.Equal(new[] { NodeType.size, NodeType.group, NodeType.picture, NodeType.unknown, NodeType.unknown }, form.Nodes.Select(n => n.Type).ToArray());
        SizeFuncNode size = (SizeFuncNode)form.Nodes[0];
        Assert.Equal(new[] { 400, 300 }, new[] { size.Width, size.Height });
        GroupFuncNode group = (GroupFuncNode)form.Nodes[1];
        Assert.Equal("\"Счётчик\"", group.Text);
        Assert.Equal(new[] { 10, 10, 380, 150 }, new[] { group.Left, group.Top, group.Width, group.Height });
        Assert.Equal(new[] { NodeType.checkBox, NodeType.comboBox, NodeType.hexDigit, NodeType.digit }, group.Nodes.Select(n => n.Type).ToArray());
        ComboBoxFuncNode combo = (ComboBoxFuncNode)group.Nodes[1];
        Assert.Equal("mode", combo.Ref);
        Assert.Equal(new[] { "\"Авто\"", "\"Ручной\"" }, combo.Cases);
        HexDigitFuncNode hex = (HexDigitFuncNode)group.Nodes[2];
        Assert.Equal(new[] { 120, 80, 0, 4 }, new[] { hex.Left, hex.Top, hex.Bottom, hex.SymbolsCount });
        PictureFuncNode pic = (PictureFuncNode)form.Nodes[2];
        Assert.Equal("\"logo\"", pic.Name);
        Assert.Equal(Script.IndexOf("picture"), pic.Offset);
        Assert.Equal("picture(logo, \"logo\", 10, 170)".Length, pic.Length);

        UnknownFuncNode onshow = (UnknownFuncNode)form.Nodes[3];
        Assert.Equal("onshow", onshow.Name);
        Assert.Equal(OnShow, onshow.Text);
        Assert.Equal(" data[0] = parseInt(count) & 0xFF; ", ((UnknownFuncNode)form.Nodes[4]).Text);
    }

    [Fact]
    public void UnknownElementKeepsItsNameAndAnyArguments()
    {
        FormFuncNode form = Parser.Parse("form { slider(x, \"a\", 1); beep; }");

        Assert.Equal(new[] { "slider", "beep" }, form.Nodes.Cast<UnknownFuncNode>().Select(n => n.Name));
        Assert.All(form.Nodes.Cast<UnknownFuncNode>(), n => Assert.Equal("", n.Text));
    }

    [Theory]
    [InlineData("form {\n  size(10 20);\n}", "строка 2, столбец 11")]
    [InlineData("form {\n  size(10);\n}", "строка 2, столбец 3")]
    [InlineData("form {\n  digit(x, 5, 1, 2, 3);\n}", "строка 2, столбец 12")]
    [InlineData("form {\n onshow { if (a) { b(); }\n", "строка 2, столбец 9")]
    [InlineData("form { size(1, 2);", "строка 1, столбец 19")]
    [InlineData("\nsize(1, 2)", "строка 2, столбец 1")]
    [InlineData("form { checkbox(\"x, 1, 2); }", "строка 1, столбец 17")]
    public void MalformedScriptIsReportedWithItsPlace(string script, string place)
    {
        FormatException e = Assert.Throws<FormatException>(() => Parser.Parse(script));

        Assert.Contains(place, e.Message);
    }

    [Fact]
    public void ViewModelsPlaceEveryElementAndExchangeValues()
    {
        Bitmap logo = new Bitmap(4, 3);
        MemoryStream png = new MemoryStream();
        logo.Save(png, ImageFormat.Png);
        Form owner = new Form();
        List<ScriptFuncModel> scripts = new List<ScriptFuncModel>();

        FormViewModel model = ViewModelBuilder.Build(Parser.Parse(Script), owner,
            new Dictionary<string, byte[]> { { "logo", png.ToArray() } }, scripts);

        Assert.Equal(new Size(400, 300), owner.ClientSize);
        Assert.Equal(new[] { TypeScript.onShow, TypeScript.onApply }, scripts.Select(s => s.Type).ToArray());
        GroupBox group = owner.Controls.OfType<GroupBox>().Single();
        Assert.Equal(new Rectangle(10, 10, 380, 150), group.Bounds);
        Assert.Equal("Счётчик", group.Text);
        CheckBox check = group.Controls.OfType<CheckBox>().Single();
        ComboBox combo = group.Controls.OfType<ComboBox>().Single();
        TextBox[] boxes = group.Controls.OfType<TextBox>().ToArray();
        Assert.Equal(new Point(10, 20), check.Location);
        Assert.Equal(new[] { "Авто", "Ручной" }, combo.Items.Cast<string>());
        Assert.Equal(new[] { new Point(120, 80), new Point(120, 110) }, boxes.Select(b => b.Location));
        Assert.Contains("Пробег", group.Controls.OfType<Label>().Select(x => x.Text));
        PictureBox pic = owner.Controls.OfType<PictureBox>().Single();
        Assert.Equal(new Rectangle(10, 170, 4, 3), pic.Bounds);

        List<UIChangeInfo> fields = model.GetFields();
        Assert.Equal(new[] { "lock", "mode", "crc", "count" }, fields.Select(f => f.name));
        object[] shown = { 1, 1, 0x1A, "123" };
        for (int i = 0; i < 4; i++) fields[i].value = shown[i];
        model.SetToUI();

        Assert.Equal(new object[] { true, 1, "1A", "123" }, new object[] { check.Checked, combo.SelectedIndex, boxes[0].Text, boxes[1].Text });

        check.Checked = false;
        combo.SelectedIndex = 0;
        boxes[0].Text = "ff";
        boxes[1].Text = "77";
        model.LoadFromUI();
        model.SetToUI();

        Assert.Equal(new object[] { 0, 0, 255, "77" }, model.GetFields().Take(4).Select(f => f.value));
    }
}
