using System;

namespace A
{
    /// <summary>
    /// Values 0 to 4 stand apart from the 101 to 171 range, and 151 is not used. Casting an unknown
    /// number still yields a value, so checks go through EngineFontTypeExtensions.
    /// </summary>
    internal enum EngineFontType
    {
        A = 0, B = 1, C = 2, D = 3, E = 4, F = 101, G = 102, H = 103, I = 104, J = 105, K = 106, L = 107, M = 108, N = 109, O = 110, P = 111, Q = 112, R = 113, S = 114, T = 115, U = 116, V = 117, W = 118, X = 119, Y = 120, Z = 121, AB = 122, BB = 123, CB = 124, DB = 125, EB = 126, FB = 127, GB = 128, HB = 129, IB = 130, JB = 131, KB = 132, LB = 133, MB = 134, NB = 135, OB = 136, PB = 137, QB = 138, RB = 139, SB = 140, TB = 141, UB = 142, VB = 143, WB = 144, XB = 145, YB = 146, ZB = 147, AC = 148, BC = 149, CC = 150, DC = 152, EC = 153, FC = 154, GC = 155, HC = 156, IC = 157, JC = 158, KC = 159, LC = 160, MC = 161, NC = 162, OC = 163, PC = 164, QC = 165, RC = 166, SC = 167, TC = 168, UC = 169, VC = 170, WC = 171
    }
}
