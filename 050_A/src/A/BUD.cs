/*
 * Internal enumeration with non-contiguous values. Numbers such as 17, 22 and 26 to 39 have no
 * member, so casting an arbitrary integer can produce an unnamed value.
 */
namespace A
{
    internal enum BUD
    {
        A = 0,
        B = 1,
        C = 2,
        D = 3,
        E = 4,
        F = 5,
        G = 6,
        H = 7,
        I = 8,
        J = 9,
        K = 10,
        L = 11,
        M = 12,
        N = 13,
        O = 14,
        P = 15,
        Q = 16,
        R = 18,
        S = 19,
        T = 20,
        U = 21,
        V = 23,
        W = 24,
        X = 25,
        Y = 40,
        Z = 41,
        AB = 42,
        BB = 43,
        CB = 44,
        DB = 50,
        EB = 51,
        FB = 107,
        GB = 207
    }
}
