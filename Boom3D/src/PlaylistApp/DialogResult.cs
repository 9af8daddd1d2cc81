// The playlist pages read the answer of IDialogService.ShowDialog under this name.
global using DialogResult = Boom3D.DialogBoxResult;
