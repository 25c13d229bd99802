LS2100 DSP boot monitor V01.10 (stand-in data).
