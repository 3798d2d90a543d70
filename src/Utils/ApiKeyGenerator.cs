/*
 * Builds a 46-character key: the GUID's 32 hex digits, then the local time as yyyyMMddHHmmss.
 */
using System;

namespace MediaIntegration.Utils;

public static class ApiKeyGenerator
{
    public static string Generate()
    {
        return $"{Guid.NewGuid():N}{DateTime.Now:yyyyMMddHHmmss}";
    }
}
