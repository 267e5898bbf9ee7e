/* Stand-in for the vendor's ttscore.dll (speech engine used by TTS.cs); plain, not the real engine:
   synthesises with espeak-ng. Strings arrive from Mono as UTF-16 (CharSet.Unicode), calls are cdecl.
   Synthesis is synchronous: TtsSetText makes the whole PCM, TtsGetStatus then reports finished (0). */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include "espeak_pcm.h"

#define EXPORT __attribute__((visibility("default")))

typedef struct {
	int	family;		/* index into families[] */
	float	speed, pitch, intonation, volume;	/* 1.0 = normal */
	short	*pcm;
	size_t	bytes;
	int	rate;
} tts_t;

/* the voice families TTS.cs knows (openTTS); any other voicetype fails to open */
static const char *families[] = { "VoiceSommelier:", "FLite:", "OpenJTalk:" };

/* UTF-16 (16-bit code units, zero-terminated) to a malloc'ed UTF-8 string */
static char *utf16_to_utf8(const uint16_t *w)
{
	size_t n = 0;
	if (w == NULL)
		return NULL;
	while (w[n])
		n++;
	return epcm_to_utf8("UTF-16LE", (const char *)w, n * 2);
}

static void set_params(tts_t *t, float speed, float pitch, float intonation, float volume)
{
	t->speed = speed > 0.0f ? speed : 1.0f;
	t->pitch = pitch > 0.0f ? pitch : 1.0f;
	t->intonation = intonation >= 0.0f ? intonation : 1.0f;
	t->volume = volume >= 0.0f ? volume : 1.0f;
}

EXPORT int TtsInitialize(void)
{
	return epcm_init() > 0 ? 0 : -1;
}

/* also serves the TtsOpen(voicetype, styleType) overload: the style is ignored */
EXPORT void *TtsOpen(const uint16_t *voicetype)
{
	char *v = utf16_to_utf8(voicetype);
	int family = -1;
	if (v == NULL)
		return NULL;
	for (int i = 0; i < (int)(sizeof(families) / sizeof(families[0])); i++) {
		size_t n = strlen(families[i]);
		if (strncmp(v, families[i], n) == 0 && v[n] != '\0') {
			family = i;
			break;
		}
	}
	free(v);
	if (family < 0 || epcm_init() <= 0)
		return NULL;
	tts_t *t = calloc(1, sizeof(tts_t));
	if (t == NULL)
		return NULL;
	t->family = family;
	set_params(t, 1.0f, 1.0f, 1.0f, 1.0f);
	return t;
}

EXPORT void *TtsOpenWithParam(const uint16_t *voicetype, int styleType, const uint16_t *paramtype,
		float speed, float pitch, float intonation, float volume)
{
	(void)styleType;
	(void)paramtype;
	tts_t *t = TtsOpen(voicetype);
	if (t != NULL)
		set_params(t, speed, pitch, intonation, volume);
	return t;
}

/* One symbol for every C# overload (4 floats, then 0 to 3 doubles): declared with the most arguments,
   so the fixed ones sit in the same registers whatever the count; param0..2 are not used here. */
EXPORT int TtsSetParameter(void *h, const uint16_t *paramtype, float speed, float pitch, float intonation,
		float volume, double param0, double param1, double param2)
{
	(void)paramtype;
	(void)param0;
	(void)param1;
	(void)param2;
	if (h == NULL)
		return -1;
	set_params((tts_t *)h, speed, pitch, intonation, volume);
	return 0;
}

/* also serves TtsSetText(h, text): textType is not used */
EXPORT int TtsSetText(void *h, const uint16_t *text, int textType)
{
	tts_t *t = h;
	(void)textType;
	if (t == NULL || text == NULL)
		return -1;
	free(t->pcm);
	t->pcm = NULL;
	t->bytes = 0;
	char *s = utf16_to_utf8(text);
	if (s == NULL)
		return -1;
	const char *voice = epcm_is_japanese(s) ? "ja" : "en";
	int rc = epcm_synth(s, voice, (int)(175.0f * t->speed), (int)(50.0f * t->pitch),
			(int)(50.0f * t->intonation), (int)(100.0f * t->volume), &t->pcm, &t->bytes);
	free(s);
	t->rate = epcm_init();
	return rc == 0 ? 0 : -2;
}

EXPORT int TtsGetStatus(void *h)
{
	return h != NULL ? 0 : -1;
}

EXPORT unsigned int TtsGetDataSize(void *h)
{
	return h != NULL ? (unsigned int)((tts_t *)h)->bytes : 0;
}

/* pcm_format: bits per sample (16-bit signed little-endian PCM) */
EXPORT int TtsGetSoundFormat(void *h, int *rate, int *pcm_format, short *channels)
{
	tts_t *t = h;
	if (t == NULL)
		return -1;
	if (rate)
		*rate = t->rate > 0 ? t->rate : epcm_init();
	if (pcm_format)
		*pcm_format = 16;
	if (channels)
		*channels = 1;
	return 0;
}

/* copies the whole PCM; the caller's buffer holds TtsGetDataSize bytes (rounded up to even) */
EXPORT int TtsGetData(void *h, unsigned char *pcm)
{
	tts_t *t = h;
	if (t == NULL || pcm == NULL)
		return -1;
	if (t->bytes)
		memcpy(pcm, t->pcm, t->bytes);
	return 0;
}

EXPORT int TtsClose(void *h)
{
	tts_t *t = h;
	if (t == NULL)
		return -1;
	free(t->pcm);
	free(t);
	return 0;
}

/* espeak-ng stays loaded for the process (ttscaller shares it); open handles belong to their callers */
EXPORT int TtsClear(void)
{
	return 0;
}
