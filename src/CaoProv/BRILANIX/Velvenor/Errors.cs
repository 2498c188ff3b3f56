/*
 * Error codes as Int32 constants; unchecked lets the 0x8011 hex values, which exceed
 * Int32.MaxValue, wrap to negative numbers.
 */
using System;
using System.Resources;

namespace CaoProv.BRILANIX.Velvenor
{
    public static class Errors
    {
        public const int E_SETEVACK     = unchecked((Int32)0x80110001);
        public const int E_STARTEVACK   = unchecked((Int32)0x80110002);
    }
}
