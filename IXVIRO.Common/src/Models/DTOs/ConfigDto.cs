/*
 * Immutable record pairing a configuration name with its string value.
 */
namespace IXVIRO.Common.Models.DTOs;

public record ConfigDto(string Name, string ConfigValue);
