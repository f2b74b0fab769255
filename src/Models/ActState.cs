/*
 * Defines three act states: New, Saved and Sended.
 */
namespace LormeDor.Front.Plugin.Kitchen.Models
{
    public enum ActState
    {
        New,
        Saved,
        Sended
    }
}
