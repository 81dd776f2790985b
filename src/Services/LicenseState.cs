/*
 * Declares four license states: trial, expired, activated and tampered.
 */
namespace DaltaRen.Desktop.Services;

public enum LicenseState { Trial, Expired, Activated, Tampered }
