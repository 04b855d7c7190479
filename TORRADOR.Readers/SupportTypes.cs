/*
 * Public types that the certificate struct embeds by value, each sequential with one-byte packing
 * like the interop structs that hold them.
 */
using System;
using System.Runtime.InteropServices;

namespace TORRADOR.Readers
{
    public enum eDV_CertCheckStatus
    {
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct eDV_DGCVaccinationGroup
    {
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct eDV_DGCTestGroup
    {
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct eDV_DGCRecoveryGroup
    {
    }
}
