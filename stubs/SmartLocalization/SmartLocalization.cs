// Stand-in of the SmartLocalization plug-in: the game imports the namespace and calls nothing in it
// (its own Translator does the translating), so the namespace is all there is.
namespace SmartLocalization
{
	static class LanguageManager { }
}
