/* Stand-in for the vendor's ttscaller (AquesTalk2 wrapper used by TTS.cs); plain, not the real engine:
   converts the Shift_JIS text to UTF-8 (iconv), synthesises with espeak-ng and keeps one RIFF WAV
   (16-bit mono PCM) in memory for copyAquestalk. The voice name arrives as an ANSI (UTF-8 on Mono) string. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include "espeak_pcm.h"

#define EXPORT __attribute__((visibility("default")))
#define MAX_TEXT 65536

static unsigned char *wav = NULL;
static int wav_size = 0;

/* AquesTalk2 voices TTS.cs knows, with an espeak pitch for each; any other name fails like a missing phont */
static const struct { const char *name; int pitch; } voices[] = {
	{ "aq_f1c", 70 }, { "aq_f3a", 65 }, { "aq_huskey", 35 }, { "aq_m4b", 40 }, { "aq_mf1", 55 },
	{ "aq_rb2", 60 }, { "aq_rb3", 45 }, { "aq_rm", 30 }, { "aq_robo", 50 }, { "aq_yukkuri", 60 },
	{ "ar_f4", 70 }, { "ar_m5", 40 }, { "ar_mf2", 55 }, { "ar_rm3", 30 },
};

/* The C# side passes the Shift_JIS bytes with a terminating zero, as AquesTalk2 reads a C string. */
static size_t text_length(const unsigned char *s)
{
	size_t n = 0;
	while (n < MAX_TEXT && s[n] != 0)
		n++;
	return n;
}

static void put16(unsigned char *p, uint16_t v)
{
	p[0] = (unsigned char)v;
	p[1] = (unsigned char)(v >> 8);
}

static void put32(unsigned char *p, uint32_t v)
{
	put16(p, (uint16_t)v);
	put16(p + 2, (uint16_t)(v >> 16));
}

/* the 44-byte canonical header, then the samples */
static unsigned char *make_wav(const short *pcm, size_t bytes, int rate, int *size)
{
	unsigned char *w = malloc(44 + bytes);
	if (w == NULL)
		return NULL;
	memcpy(w, "RIFF", 4);
	put32(w + 4, (uint32_t)(36 + bytes));
	memcpy(w + 8, "WAVEfmt ", 8);
	put32(w + 16, 16);
	put16(w + 20, 1);			/* PCM */
	put16(w + 22, 1);			/* mono */
	put32(w + 24, (uint32_t)rate);
	put32(w + 28, (uint32_t)rate * 2);	/* bytes per second */
	put16(w + 32, 2);			/* block align */
	put16(w + 34, 16);			/* bits per sample */
	memcpy(w + 36, "data", 4);
	put32(w + 40, (uint32_t)bytes);
	for (size_t i = 0; i < bytes / 2; i++)
		put16(w + 44 + i * 2, (uint16_t)pcm[i]);
	*size = (int)(44 + bytes);
	return w;
}

static int calc(const unsigned char *sjis, const char *voice, int speed)
{
	int pitch = -1;
	free(wav);
	wav = NULL;
	wav_size = 0;
	if (sjis == NULL || voice == NULL)
		return -1;
	for (size_t i = 0; i < sizeof(voices) / sizeof(voices[0]); i++) {
		if (strcmp(voice, voices[i].name) == 0)
			pitch = voices[i].pitch;
	}
	int rate = epcm_init();
	if (pitch < 0 || rate <= 0)
		return -1;
	char *text = epcm_to_utf8("SHIFT_JIS", (const char *)sjis, text_length(sjis));	/* stops at the end of the real text */
	if (text == NULL)
		return -1;
	short *pcm;
	size_t bytes;
	/* AquesTalk2 speed: 100 = normal (50..300) */
	int rc = epcm_synth(text, epcm_is_japanese(text) ? "ja" : "en", 175 * (speed > 0 ? speed : 100) / 100,
			pitch, 50, 100, &pcm, &bytes);
	free(text);
	if (rc != 0)
		return -1;
	wav = make_wav(pcm, bytes, rate, &wav_size);
	free(pcm);
	return wav != NULL ? wav_size : -1;
}

EXPORT void initAquestalk(void)
{
	epcm_init();
}

EXPORT int calcAquestalk(const unsigned char *text, const char *voice, int speed)
{
	return calc(text, voice, speed);
}

/* the "kigou" (phonetic symbol) form: espeak reads it as plain text */
EXPORT int calcAquestalkKigou(const unsigned char *text, const char *voice, int speed)
{
	return calc(text, voice, speed);
}

EXPORT int copyAquestalk(unsigned char *b, int size)
{
	if (b == NULL || wav == NULL || size <= 0)
		return -1;
	memcpy(b, wav, (size_t)(size < wav_size ? size : wav_size));
	return 0;
}

EXPORT int deleteAquestalk(void)
{
	free(wav);
	wav = NULL;
	wav_size = 0;
	return 0;
}
