/*
 * Enumeration with contiguous values 0 to 10 and a separate 255.
 */
namespace A
{
    internal enum IUD
    {
        A = 0, B = 1, C = 2, D = 3, E = 4, F = 5, G = 6, H = 7, I = 8, J = 9, K = 10, L = 255
    }
}
