.flash filename="jpreplacer.swf" fps=%%flash_fps%%
.action:
	var match_tekitou = %%match_tekitou%%;
	var update_subtitle_frames = %%update_subtitle_frames%%;
	var en_text = new Array();
	var jp_text = new Array();
//%%transtext%%
.end
.end
