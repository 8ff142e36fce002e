using Brivizo;
using Brivizo.Compression;
using Brivizo.IO;
using Brivizo.Serialization;
using Brivizo.Text;
using Brivizo.Tweening;
using Brivizo.Tweening.Tweenable;

// JSON: parse a document and stringify it back.
var doc = Json.Parse("{\"name\": \"Brivizo\", \"parts\": [\"json\", \"tween\"], \"version\": 1.5}");
Console.WriteLine("JSON: " + Json.Stringify(doc, 0));

// Tweening: move a sprite from (0, 0) to (100, 50) over one second, five frames.
var manager = new TweenManager();
var sprite = new Sprite();
sprite.Tween(manager).FromPos(0, 0).ToPos(100, 50).Duration(1).Start();
for (var frame = 0; frame <= 4; frame++)
{
	manager.Update(TimeSpan.FromSeconds(frame * 0.25));
	Console.WriteLine($"Tween: t={frame * 0.25:0.00}s position=({sprite.Position.X:0.#}, {sprite.Position.Y:0.#})");
}

// GZip: compress some text and restore it.
var text = string.Concat(Enumerable.Repeat("Brivizo gzip example. ", 20));
var packed = GZip.Deflate(UTF8.ToBinaryData(text));
var restored = UTF8.FromBinaryData(GZip.Inflate(packed));
Console.WriteLine($"GZip: {text.Length} chars -> {packed.Length} bytes -> restored equal: {restored == text}");

// LocalStorage: write a value and read it back.
LocalStorage.Write("example/greeting", "Hello from LocalStorage");
Console.WriteLine("LocalStorage: " + LocalStorage.ReadText("example/greeting"));

class Sprite : ITweenablePosition
{
	public Vector2 Position { get; set; }
}
