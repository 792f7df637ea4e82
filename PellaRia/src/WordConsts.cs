/*
 * Declares an empty public class; instances carry no state and take no arguments.
 */
using CyroTra;

namespace PellaRia
{
    public class WordConsts
    {
        public WordConsts() { }
    }
}
