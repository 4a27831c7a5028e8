// The short names this part's formats use for classes the core holds under their readable names.
global using LBB = A.InterleavedDIB;
