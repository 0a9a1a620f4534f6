// Imported by SocialPlayer and SocialPlayerEvent; nothing of it is used on this platform.
namespace ZenraTra.Plugins.Social.Android
{
}
