// Replacement for the LitJson library: the app imports the namespace (Splash.cs) and uses nothing from it.
namespace LitJson
{
	public class JsonException : System.Exception { }
}
