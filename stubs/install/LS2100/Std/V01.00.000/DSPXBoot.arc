LS2100 DSP boot monitor V01.00 (stand-in data).
