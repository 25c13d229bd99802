LS2100 DSP firmware (stand-in data).
