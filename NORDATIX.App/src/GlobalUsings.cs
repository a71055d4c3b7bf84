// Global using directives

global using System;
global using System.Collections.Generic;
global using System.Linq;
global using System.Text;
global using System.Media;
global using System.ComponentModel;
global using System.Diagnostics.CodeAnalysis;
global using System.Threading.Tasks;

global using NORDATIX;
global using NORDATIX.Core;
global using NORDATIX.Program;
