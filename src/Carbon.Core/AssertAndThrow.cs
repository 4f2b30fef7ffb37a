/*
 * Assertion helpers that throw AssertionFailedException rather than log: If fails on true and That
 * fails on false.
 */
using System;

namespace Carbon.Core
{
    public class AssertionFailedException : Exception
    {
        public AssertionFailedException(string message) : base(message)
        {
        }
    }

    public static class AssertAndThrow
    {
        // Throws when the condition holds.
        public static void If(bool condition) => If(condition, "Assertion failed.");

        public static void If(bool condition, string message)
        {
            if (condition)
            {
                throw new AssertionFailedException(message);
            }
        }

        // Throws when the condition does not hold.
        public static void That(bool condition) => If(!condition, "Assertion failed.");

        /// <summary>
        /// Throws unconditionally, unlike the bool overloads. For example, That("Bad bank", "Main")
        /// throws with "Bad bank: Main".
        /// </summary>
        public static void That(string message, string argument)
        {
            throw new AssertionFailedException($"{message}: {argument}");
        }
    }
}
