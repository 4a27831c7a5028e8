#include "igpdfnu.h"
