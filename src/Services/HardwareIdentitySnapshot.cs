/*
 * Immutable record of four nullable identifier strings; instances compare by value.
 */
namespace DaltaRen.Desktop.Services;

internal sealed record HardwareIdentitySnapshot(
    string? SystemUuid,
    string? BoardSerial,
    string? BiosSerial,
    string? ProcessorId);
