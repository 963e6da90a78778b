// Stand-in for the Google Play Games plug-in: the namespaces that MenuController and
// PluginManager import. Nothing of it is called.
namespace GooglePlayGames
{
}

namespace GooglePlayGames.BasicApi
{
}
