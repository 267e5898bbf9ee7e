/* Shared helper of the native stand-ins for the vendor's ttscore.dll and ttscaller (AquesTalk2 wrapper):
   synthesises UTF-8 text to 16-bit mono PCM with espeak-ng. Compiled into both libraries, not exported. */
#ifndef ESPEAK_PCM_H
#define ESPEAK_PCM_H

#include <stddef.h>

#define EPCM_HIDDEN __attribute__((visibility("hidden")))

/* initialise espeak-ng once per process; returns the sample rate (Hz) or -1 */
EPCM_HIDDEN int epcm_init(void);

/* 1 when the UTF-8 text holds kana, kanji or full-width characters */
EPCM_HIDDEN int epcm_is_japanese(const char *utf8);

/* synthesise text (UTF-8) with voice "ja" or "en"; rate words/min, pitch/range 0-100, volume 0-200.
   On success returns 0 and sets *pcm (malloc'ed, free it) and *bytes; -1 on failure. */
EPCM_HIDDEN int epcm_synth(const char *utf8, const char *voice, int rate, int pitch, int range, int volume,
		short **pcm, size_t *bytes);

EPCM_HIDDEN int epcm_clamp(int v, int lo, int hi);

/* inlen bytes in charset (an iconv name) to a malloc'ed UTF-8 string; stops at the first invalid sequence.
   NULL on failure. */
EPCM_HIDDEN char *epcm_to_utf8(const char *charset, const char *in, size_t inlen);

#endif
