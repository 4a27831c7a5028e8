/*
 * Stand-in for fftw2.dll, the FFTW 2 library that 070_A (A.Fftw2Native) calls for its 2-D
 * complex Fourier transforms. It is a small working replacement: the five FFTW 2 entry points
 * 070 imports, with FFTW 2's documented semantics, handing the transforms on to Debian's FFTW 3
 * (libfftw3-double3).
 *
 *   fftw_malloc, fftw_free          memory for fftw_complex arrays
 *   fftw2d_create_plan_specific     plan an nx-by-ny (row-major) complex transform
 *   fftwnd_one                      run a plan on one array (stride 1)
 *   fftwnd_destroy_plan             free a plan
 *
 * As in FFTW 2: fftw_complex is two doubles {re, im}; FFTW_FORWARD is -1 (exponent sign -1),
 * FFTW_BACKWARD is +1; the transforms are unnormalised (forward then backward gives nx*ny times
 * the input); FFTW_IN_PLACE (8) in the flags makes the plan in-place, so fftwnd_one leaves the
 * result in `in` and ignores `out`; otherwise the plan is out-of-place and writes `out`. A plan
 * is not bound to the arrays given when it was made: those (and their strides) only serve
 * planning, and fftwnd_one may be called with any arrays. FFTW_MEASURE, FFTW_USE_WISDOM and
 * FFTW_THREADSAFE only choose how FFTW 2 plans; here every plan is made with FFTW_ESTIMATE, so
 * planning never touches the caller's arrays.
 */
#include <pthread.h>
#include <stdlib.h>
/* FFTW 3 declares its own fftw_malloc(size_t) and fftw_free; this file defines FFTW 2's, so the
 * header's two declarations are moved out of the way. */
#define fftw_malloc fftw3_malloc_not_used_here
#define fftw_free fftw3_free_not_used_here
#include <fftw3.h>
#undef fftw_malloc
#undef fftw_free

#define FFTW2_IN_PLACE 8

struct fftwnd_plan_struct {
	fftw_plan plan;
	int in_place;
};

typedef struct fftwnd_plan_struct *fftwnd_plan;

/* FFTW 3's planner and plan destruction are not thread-safe; finalizers free plans on
 * another thread, so both are serialised here. */
static pthread_mutex_t planner_lock = PTHREAD_MUTEX_INITIALIZER;

static void *aligned_alloc64(size_t n)
{
	void *p = NULL;

	if (posix_memalign(&p, 64, n > 0 ? n : 1) != 0)
		return NULL;
	return p;
}

/* FFTW 2 declares fftw_malloc(size_t); 070 passes a 32-bit int, so the size is taken as one. */
void *fftw_malloc(int n)
{
	return aligned_alloc64(n > 0 ? (size_t)n : 0);
}

void fftw_free(void *p)
{
	free(p);
}

fftwnd_plan fftw2d_create_plan_specific(int nx, int ny, int dir, int flags,
					fftw_complex *in, int istride,
					fftw_complex *out, int ostride)
{
	fftwnd_plan p;
	fftw_complex *scratch;
	size_t n;

	(void)in; (void)istride; (void)out; (void)ostride;
	if (nx <= 0 || ny <= 0)
		return NULL;
	n = (size_t)nx * (size_t)ny;
	p = malloc(sizeof *p);
	if (p == NULL)
		return NULL;
	p->in_place = (flags & FFTW2_IN_PLACE) != 0;
	/* Planning arrays of the plan's own: one for an in-place plan, two for out-of-place. */
	scratch = aligned_alloc64((p->in_place ? 1 : 2) * n * sizeof(fftw_complex));
	if (scratch == NULL) {
		free(p);
		return NULL;
	}
	pthread_mutex_lock(&planner_lock);
	p->plan = fftw_plan_dft_2d(nx, ny, scratch, p->in_place ? scratch : scratch + n,
				   dir < 0 ? FFTW_FORWARD : FFTW_BACKWARD,
				   FFTW_ESTIMATE | FFTW_UNALIGNED);
	pthread_mutex_unlock(&planner_lock);
	free(scratch);
	if (p->plan == NULL) {
		free(p);
		return NULL;
	}
	return p;
}

void fftwnd_one(fftwnd_plan p, fftw_complex *in, fftw_complex *out)
{
	fftw_execute_dft(p->plan, in, p->in_place ? in : out);
}

void fftwnd_destroy_plan(fftwnd_plan p)
{
	if (p == NULL)
		return;
	pthread_mutex_lock(&planner_lock);
	fftw_destroy_plan(p->plan);
	pthread_mutex_unlock(&planner_lock);
	free(p);
}
