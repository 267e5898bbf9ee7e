/* Shared helper of the native stand-ins for the vendor's ttscore.dll and ttscaller (AquesTalk2 wrapper):
   synthesises UTF-8 text to 16-bit mono PCM with espeak-ng (synchronous output, samples collected by callback). */
#include <errno.h>
#include <iconv.h>
#include <stdlib.h>
#include <string.h>
#include <pthread.h>
#include <espeak-ng/speak_lib.h>
#include "espeak_pcm.h"

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static int sample_rate = 0;

/* buffer filled by the synth callback during one espeak_Synth call */
static short *buf = NULL;
static size_t buf_len = 0, buf_cap = 0;
static int buf_failed = 0;

static int collect(short *wav, int numsamples, espeak_EVENT *events)
{
	(void)events;
	if (wav == NULL || numsamples <= 0)
		return 0;
	if (buf_len + (size_t)numsamples > buf_cap) {
		size_t cap = buf_cap ? buf_cap : 16384;
		while (cap < buf_len + (size_t)numsamples)
			cap *= 2;
		short *p = realloc(buf, cap * sizeof(short));
		if (p == NULL) {
			buf_failed = 1;
			return 1;	/* abort synthesis */
		}
		buf = p;
		buf_cap = cap;
	}
	memcpy(buf + buf_len, wav, (size_t)numsamples * sizeof(short));
	buf_len += (size_t)numsamples;
	return 0;
}

static int init_locked(void)
{
	if (sample_rate <= 0) {
		/* espeak-ng is one instance per process: both stand-ins may call this; the first wins */
		int rate = espeak_Initialize(AUDIO_OUTPUT_SYNCHRONOUS, 0, NULL, espeakINITIALIZE_DONT_EXIT);
		if (rate <= 0)
			return -1;
		sample_rate = rate;
	}
	return sample_rate;
}

int epcm_init(void)
{
	pthread_mutex_lock(&lock);
	int rc = init_locked();
	pthread_mutex_unlock(&lock);
	return rc;
}

int epcm_clamp(int v, int lo, int hi)
{
	return v < lo ? lo : (v > hi ? hi : v);
}

int epcm_is_japanese(const char *s)
{
	const unsigned char *p = (const unsigned char *)s;
	while (*p) {
		unsigned int c;
		if (*p < 0x80) {
			p++;
			continue;
		}
		if ((*p & 0xE0) == 0xC0 && p[1]) {
			c = ((p[0] & 0x1F) << 6) | (p[1] & 0x3F);
			p += 2;
		} else if ((*p & 0xF0) == 0xE0 && p[1] && p[2]) {
			c = ((p[0] & 0x0F) << 12) | ((p[1] & 0x3F) << 6) | (p[2] & 0x3F);
			p += 3;
		} else {
			p++;
			continue;
		}
		if ((c >= 0x3000 && c <= 0x30FF) || (c >= 0x4E00 && c <= 0x9FFF) || (c >= 0xFF00 && c <= 0xFFEF))
			return 1;
	}
	return 0;
}

int epcm_synth(const char *utf8, const char *voice, int rate, int pitch, int range, int volume,
		short **pcm, size_t *bytes)
{
	int rc = -1;
	*pcm = NULL;
	*bytes = 0;
	if (utf8 == NULL || *utf8 == '\0')
		return -1;
	pthread_mutex_lock(&lock);
	if (init_locked() > 0 && espeak_SetVoiceByName(voice) == EE_OK) {
		espeak_SetSynthCallback(collect);
		espeak_SetParameter(espeakRATE, epcm_clamp(rate, espeakRATE_MINIMUM, espeakRATE_MAXIMUM), 0);
		espeak_SetParameter(espeakPITCH, epcm_clamp(pitch, 0, 100), 0);
		espeak_SetParameter(espeakRANGE, epcm_clamp(range, 0, 100), 0);
		espeak_SetParameter(espeakVOLUME, epcm_clamp(volume, 0, 200), 0);
		buf = NULL;
		buf_len = buf_cap = 0;
		buf_failed = 0;
		espeak_ERROR err = espeak_Synth(utf8, strlen(utf8) + 1, 0, POS_CHARACTER, 0,
				espeakCHARS_UTF8 | espeakENDPAUSE, NULL, NULL);
		if (err == EE_OK)
			espeak_Synchronize();
		if (err == EE_OK && !buf_failed && buf_len > 0) {
			*pcm = buf;
			*bytes = buf_len * sizeof(short);
			rc = 0;
		} else {
			free(buf);
		}
		buf = NULL;
		buf_len = buf_cap = 0;
	}
	pthread_mutex_unlock(&lock);
	return rc;
}

char *epcm_to_utf8(const char *charset, const char *in, size_t inlen)
{
	size_t cap = inlen * 3 + 1, outleft = cap - 1;
	char *out = malloc(cap), *o = out, *i = (char *)in;
	if (out == NULL)
		return NULL;
	iconv_t cd = iconv_open("UTF-8", charset);
	if (cd == (iconv_t)-1) {
		free(out);
		return NULL;
	}
	if (iconv(cd, &i, &inlen, &o, &outleft) == (size_t)-1 && errno == E2BIG) {
		iconv_close(cd);
		free(out);
		return NULL;
	}
	iconv_close(cd);
	*o = '\0';
	return out;
}
