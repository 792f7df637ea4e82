/*
 * Declares an empty public class named ViewModels with no members.
 */
using CyroTra.ChatUI;
using System.Security.Claims;


namespace CyroTra.ChatUI
{
    public class ViewModels
    {
    }
}
