/*
 * Holds the two event-name strings, work and finish, as constants.
 */
using Newtonsoft.Json;
using System.Runtime.ConstrainedExecution;

namespace CyroTra
{
    public class EnumSSEEventName
    {
        public const string Work = "work";
        public const string Finish = "finish";
    }
}
