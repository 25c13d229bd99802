LS2100 DSP boot monitor (stand-in data).
