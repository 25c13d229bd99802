LS2100 DSP firmware V02.00.000 DSPX-20250301 (stand-in data).
